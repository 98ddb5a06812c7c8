/*
 * Lets the user confirm the installation held in the local data store before moving on to
 * terminal-type selection. When the view wakes, the list is refilled with a single item built from
 * the stored installation ID and name, and that item is selected. Choosing it writes the ID, name
 * and server address back to the store and shows the terminal-type view. The select command is
 * enabled only while an installation is selected, and cancel clears the selection, which disables
 * the command again.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel
{
    // Represents an installation ViewModel for the presentation layer. This is only a mock.
    public class InstallationSelectionViewModel : ViewModelBase
    {
        private InstallationItem selectedInstallation;
        private RelayCommand selectCommand;
        private readonly IUnityContainer container;

        public InstallationItem SelectedInstallation
        {
            get
            {
                return this.selectedInstallation;
            }
            set
            {
                // Notifications are raised only when the reference actually changes.
                if (this.selectedInstallation != value)
                {
                    this.selectedInstallation = value;
                    this.NotifyPropertyChanged("SelectedInstallation");
                    this.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Makes the RelayCommand check its predicate (SelectedInstallation != null) again, and
        /// refreshes CanSelect for the bindings that use it.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            RelayCommand cmd = this.SelectCommand as RelayCommand;

            if (cmd != null)
            {
                cmd.RaiseCanExecuteChanged();
            }

            this.NotifyPropertyChanged("CanSelect");
        }

        public bool CanSelect
        {
            get
            {
                return this.SelectedInstallation != null;
            }
        }

        public ObservableCollection<InstallationItem> Installations { get; set; }

        /// <summary>The address of the installation's server (its hub), as the local store keeps it.</summary>
        public string ServerAddress { get; set; }

        public ICommand SelectCommand
        {
            get
            {
                return this.selectCommand;
            }
            set
            {
                // Any ICommand that is not a RelayCommand is stored as null.
                this.selectCommand = value as RelayCommand;
                this.NotifyPropertyChanged("SelectCommand");
            }
        }

        public ICommand CancelCommand { get; set; }

        public InstallationSelectionViewModel(IUnityContainer container)
            : base(container)
        {
            this.container = container;
            Installations = new ObservableCollection<InstallationItem>();

            SelectCommand = new RelayCommand(Select, () => SelectedInstallation != null);

            CancelCommand = new RelayCommand(Cancel);
        }

        /// <summary>
        /// Keeps the server address and the chosen installation in the local store (the
        /// installation first: the store's folder is named after it) and asks for the terminal type.
        /// </summary>
        private void Select()
        {
            var settings = this.container.Resolve<ILocalDataStore>();
            settings.StoredInstallationID = this.SelectedInstallation.InstallationId;
            settings.StoredInstallation = this.SelectedInstallation.Name;
            settings.MetaServerAddress = this.ServerAddress;
            this.container.Resolve<RSPClientStartupModule>().Show<SelectTerminalTypeViewModel>();
        }

        /// <summary>Offers the installation the local store keeps (to be edited or taken as it is) on the stored server.</summary>
        protected override void WakingUp()
        {
            var settings = this.container.Resolve<ILocalDataStore>();
            this.ServerAddress = settings.MetaServerAddress;
            // Clearing first keeps repeated wakes from adding more items, so index 0 below is
            // always the item just added.
            this.Installations.Clear();
            this.Installations.Add(new InstallationItem { InstallationId = settings.StoredInstallationID, Name = settings.StoredInstallation });
            this.SelectedInstallation = this.Installations[0];
            // ServerAddress is an auto-property, so its change is raised here by hand.
            this.NotifyPropertyChanged("ServerAddress");
            base.WakingUp();
        }

        private void Cancel()
        {
            this.SelectedInstallation = null;
        }

        /// <summary>
        /// A row of the installation list. Select reads only InstallationId and Name from it.
        /// </summary>
        public class InstallationItem
        {
            public Guid Id { get; set; }

            public string Name { get; set; }

            public long InstallationId { get; set; }

            public string Language { get; set; }
        }
    }
}
