/*
 * Shows the application's log entries in a collection a view can bind to, and offers commands for
 * maintenance actions such as clearing local settings, stopping background threads, adding
 * printers and switching the UI. The constructor stores its dependencies, starts a first load of
 * the log, then creates the commands; Refresh reloads through the same LoadData path. LoadData
 * reads the log on a background task and hands the list to the dispatcher, where the bound
 * collection is refilled. The maintenance commands resolve their services from the container only
 * when executed.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System;
    using System.Threading.Tasks;
    using ALNEVIO.RSProduction.Framework;
    using DataRepositoryShared.Syncronization;
    using GalaSoft.MvvmLight.Command;
    using ALNEVIO.RSProduction.Framework.Collections;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.UI.Data;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using Library.GUIControls;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using Microsoft.Practices.Unity;
    using System.Collections.ObjectModel;
    using Library.Reports.Service;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
    using ALNEVIO.RSProduction.Framework.Services;
    using System.Collections.Generic;

    /// <summary>
    /// The view model for the LogView.
    /// </summary>
    public class LogViewModel
        : ViewModelBase
    {
        private IUnityContainer container;
        private IEnvironment environment;
        private bool showAll;
        private IDispatcherHelper dispatcher;
        /// <summary>
        /// Created once and never reassigned; LoadData replaces only its contents, so bindings to
        /// Items keep pointing at the same instance.
        /// </summary>
        private RangeObservableCollection<ILogItem> items = new RangeObservableCollection<ILogItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LogViewModel"/> class.
        /// </summary>
        /// <param name="environment">The environment.</param>
        public LogViewModel(IUnityContainer container, IEnvironment environment,IDispatcherHelper dispatcher)
            : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.dispatcher = dispatcher;
            // LoadData only starts a task and returns, so construction does not wait for the log
            // to be read.
            this.LoadData();

            this.Refresh = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                this.LoadData();
            });

            this.ShowAll = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                this.OpenLogsFolder();
            });

            // Each of these commands resolves its service at execution time, so the service is
            // looked up anew on every run rather than held by this view model.
            ClearSettings = new RelayCommand(() =>
            {
                container.Resolve<ILocalDataStore>().ClearStorage();
            });

            ClearAutomaticLoginSettings = new RelayCommand(() =>
            {
                container.Resolve<ILocalDataStore>().IsConfigured = false;
            });

            DisableDataSyncThreads = new RelayCommand(() =>
            {
                container.Resolve<IDataStore>().Disconnect();
            });

            DisableEventThreads = new RelayCommand(() =>
            {
                container.Resolve<IEventDispatcher>().StopEventThreads();
            });

            AddPrinters = new RelayCommand(() =>
            {
                container.Resolve<IPrintingService>().AddSystemPrinters();
            });

            this.SwitchUI = new RelayCommand(() =>
            {
                var rsModule = container.Resolve<IOfficeToolsModule>();
                // When MainViewModel is a TabbedWindowManager the module is switched to the
                // classic UI; any other main view model leads to the modern UI.
                if (rsModule.MainViewModel is TabbedWindowManager)
                {
                    rsModule.SwitchToClassicUI();
                }
                else
                {
                    rsModule.SwitchToModernUI();
                }
            });
        }

        public RelayCommand AddPrinters { get; set; }
        public RelayCommand ClearSettings { get; set; }
        public RelayCommand ClearAutomaticLoginSettings { get; set; }
        public RelayCommand SwitchUI { get; set; }
        public RelayCommand DisableEventThreads { get; set; }
        public RelayCommand DisableDataSyncThreads { get; set; }

        private void LoadData()
        {
            Task.Factory.StartNew(() =>
            {
                // This local list shadows the field of the same name; inside the dispatcher
                // callback, items is this list and this.items is the bound collection.
                IList<ILogItem> items;

                // Both branches read the same Items list from the environment log.
                if (this.showAll)
                {
                    items = this.environment.Log.Items;
                }
                else
                {
                    items = this.environment.Log.Items;
                }

                // The collection bound to the view is changed on the dispatcher thread, since WPF
                // expects changes to a bound ObservableCollection to come from its owning thread.
                this.dispatcher.Invoke(new Action(() =>
                {
                    // Clear and AddRange run between suspending and resuming change notification,
                    // and the Items change is raised afterwards so the binding reads the refilled
                    // list.
                    this.items.SuspendCollectionChangeNotification();
                    this.items.Clear();
                    this.items.AddRange(items);
                    this.items.ResumeCollectionChangeNotification();
                    NotifyPropertyChanged(() => Items);
                }));
            });
        }

        /// <summary>
        /// Gets the show all command.
        /// </summary>
        /// <value>The show all command.</value>
        public RelayCommand ShowAll { get; set; }

        /// <summary>
        /// Opens the logs folder.
        /// </summary>
        private void OpenLogsFolder()
        {
            // The log directory is looked up from the log service for the local data store and
            // passed to Process.Start, which opens it through the shell.
            System.Diagnostics.Process.Start(container.Resolve<ILogService>().GetLogDirectory(container.Resolve<ILocalDataStore>()));
        }

        /// <summary>
        /// Gets or sets a value indicating whether [diagnostic mode].
        /// </summary>
        /// <value><c>True</c> if [diagnostic mode]; otherwise, <c>false</c>.</value>
        public bool DiagnosticMode
        {
            get
            {
                // The flag lives on the shared environment, not in this view model; the setter
                // raises the change so bound controls update.
                return environment.DiagnosticMode;
            }

            set
            {
                environment.DiagnosticMode = value;
                NotifyPropertyChanged(() => DiagnosticMode);
            }
        }

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public RelayCommand Refresh { get; set; }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public ObservableCollection<ILogItem> Items
        {
            get
            {
                return items;
            }
        }
    }
}
