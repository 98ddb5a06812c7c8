using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel
{
    // Represents an installation ViewModel for the presentation layer. This is only a mock.
    public class InstallationSelectionViewModel : ViewModelBase
    {
        private InstallationItem selectedInstallation;
        private RelayCommand selectCommand;

        public InstallationItem SelectedInstallation
        {
            get
            {
                return this.selectedInstallation;
            }
            set
            {
                // Assigning the same item raises nothing.
                if (this.selectedInstallation != value)
                {
                    this.selectedInstallation = value;
                    this.NotifyPropertyChanged("SelectedInstallation");
                    // SelectCommand and CanSelect both depend on the selection, so both are
                    // refreshed together.
                    this.RaiseCanExecuteChanged();
                }
            }
        }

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

        public ICommand SelectCommand
        {
            get
            {
                return this.selectCommand;
            }
            set
            {
                // Only a RelayCommand is stored; any other ICommand becomes null.
                this.selectCommand = value as RelayCommand;
                this.NotifyPropertyChanged("SelectCommand");
            }
        }

        public ICommand CancelCommand { get; set; }

        public InstallationSelectionViewModel(IUnityContainer container)
            : base(container)
        {
            Installations = new ObservableCollection<InstallationItem>();

            SelectCommand = new RelayCommand(Select, () => SelectedInstallation != null);

            CancelCommand = new RelayCommand(Cancel);
        }

        private void Select()
        {
        }

        private void Cancel()
        {
            // Clearing the selection also disables SelectCommand through RaiseCanExecuteChanged.
            this.SelectedInstallation = null;
        }

        public class InstallationItem
        {
            public Guid Id { get; set; }

            public string Name { get; set; }

            public long InstallationId { get; set; }

            public string Language { get; set; }
        }
    }
}
