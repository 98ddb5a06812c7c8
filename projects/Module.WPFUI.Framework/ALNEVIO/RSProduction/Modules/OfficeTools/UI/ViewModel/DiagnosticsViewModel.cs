namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System.Configuration;
    using ALNEVIO.RSProduction.Framework;
    using DataRepositoryShared.Syncronization;
    using GalaSoft.MvvmLight.Command;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI.Data;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Framework.UI.View;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using Microsoft.Practices.Unity;
    using System.Windows.Threading;

    /// <summary>
    /// The view model for the DiagnosticsView.
    /// </summary>
    public class DiagnosticsViewModel
        : ViewModelBase
    {
        /// <summary>
        /// The store parameter and the RefreshServerCache command are never assigned in this class,
        /// so the command stays null unless set elsewhere.
        /// </summary>
        private IUnityContainer _container;

        // Configuration views
        private IView _xamlLoadErrorsView;
        private IView _logView;
        private IView _exportView;        
        private IView _configurationView;
        private IView _statisticsView;
        private IView _communicationView;
        private IView _pythonConsoleView;
        private IView _executionTimingsView;

        // Commands
        public RelayCommand RefreshServerCache { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsViewModel"/> class.
        /// </summary>
        public DiagnosticsViewModel(IUnityContainer container, IDataStore store)
            : base(container)
        {
            // The container is kept only for the constructor's resolves below, and every child
            // screen comes from it rather than being created here.
            _container = container;

            // Each child view model is resolved once, and only its View is kept, so the tabs bind
            // to views whose view models are held by nothing in this class.
            this.LogView = _container.Resolve<LogViewModel>().View;
            this.ExportView = _container.Resolve<ExportDataViewModel>().View;
            this.CommunicationView = _container.Resolve<CommunicationDiagnosticsViewModel>().View;
            this.PythonConsoleView = _container.Resolve<InteractiveConsoleViewModel>().View;
            this.StatisticsView = _container.Resolve<StatisticsViewModel>().View;
            this.ConfigurationView = _container.Resolve<ClientSettingsViewModel>().View;
            this.ExecutionTimingsView = _container.Resolve<ExecutionTimingsViewModel>().View;
            // These setters run inside the constructor, so their change notifications fire before
            // any binding is attached and only set the initial values.
            this.XamlLoadErrorsView = _container.Resolve<XamlLoadErrorsViewModel>().View;
        }

        /// <summary>
        /// Gets or sets the XamlLoadErrorsView view.
        /// </summary>
        /// <value>The XamlLoadErrorsView view.</value>
        public IView XamlLoadErrorsView
        {
            get
            {
                return _xamlLoadErrorsView;
            }

            set
            {
                _xamlLoadErrorsView = value;
                // Every view setter raises a notification even when the same view is assigned
                // again.
                NotifyPropertyChanged(() => XamlLoadErrorsView);
            }
        }

        /// <summary>
        /// Gets or sets the LogView view.
        /// </summary>
        /// <value>The LogView view.</value>
        public IView LogView
        {
            get
            {
                return _logView;
            }

            set
            {
                _logView = value;
                NotifyPropertyChanged(() => LogView);
            }
        }

        /// <summary>
        /// Gets or sets the ExportView view.
        /// </summary>
        /// <value>The ExportView view.</value>
        public IView ExportView
        {
            get
            {
                return _exportView;
            }

            set
            {
                _exportView = value;
                NotifyPropertyChanged(() => ExportView);
            }
        }

        /// <summary>
        /// Gets or sets the ConfigurationView view.
        /// </summary>
        /// <value>The ConfigurationView view.</value>
        public IView ConfigurationView
        {
            get
            {
                return _configurationView;
            }

            set
            {
                _configurationView = value;
                NotifyPropertyChanged(() => ConfigurationView);
            }
        }

        /// <summary>
        /// Gets or sets the StatisticsView view.
        /// </summary>
        /// <value>The StatisticsView view.</value>
        public IView StatisticsView
        {
            get
            {
                return _statisticsView;
            }

            set
            {
                _statisticsView = value;
                NotifyPropertyChanged(() => StatisticsView);
            }
        }

        /// <summary>
        /// Gets or sets the CommunicationView view.
        /// </summary>
        /// <value>The CommunicationView view.</value>
        public IView CommunicationView
        {
            get
            {
                return _communicationView;
            }

            set
            {
                _communicationView = value;
                NotifyPropertyChanged(() => CommunicationView);
            }
        }

        /// <summary>
        /// Gets or sets the PythonConsoleView view.
        /// </summary>
        /// <value>The PythonConsoleView view.</value>
        public IView PythonConsoleView
        {
            get
            {
                return _pythonConsoleView;
            }

            set
            {
                _pythonConsoleView = value;
                NotifyPropertyChanged(() => PythonConsoleView);
            }
        }

        /// <summary>
        /// Gets or sets the ExecutionTimingsView view.
        /// </summary>
        /// <value>The ExecutionTimingsView view.</value>
        public IView ExecutionTimingsView
        {
            get
            {
                return _executionTimingsView;
            }

            set
            {
                _executionTimingsView = value;
                NotifyPropertyChanged(() => ExecutionTimingsView);
            }
        }
    }
}
