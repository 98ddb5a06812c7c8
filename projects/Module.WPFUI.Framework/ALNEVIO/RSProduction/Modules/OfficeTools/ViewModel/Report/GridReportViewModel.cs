/*
 * Builds and runs a grid report made of filter view models, starting from either a report view
 * item or a report template item. The constructor records parameters and services, loads the view
 * or template, applies any override settings and the layout, then decides whether a busy indicator
 * is shown. When a filter asks for execution, its chain runs under a lock: synchronously on the
 * server, on a background task on the client. Afterwards the ReportExecuted callback fires and
 * TryCompleteRenderReady is called. Sleep and wake transitions are passed on to every filter in
 * _filters.
 */
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class GridReportViewModel : ViewModelBase, IGridReportViewModel, IViewModelBase
    {
        private IUnityContainer _container;
        private IEnvironment _environment;
        private RenderContext _renderContext;
        /// <summary>
        /// Created once in the constructor, so one delegate instance wraps
        /// filterModel_PropertyChanged for the whole lifetime of the view model.
        /// </summary>
        private PropertyChangedEventHandler filterModelPropChangedHandler;
        /// <summary>
        /// Must be filled during loading, because the constructor calls FirstOrDefault on it right
        /// after LoadLayout, and that throws if the list is still null.
        /// </summary>
        private List<FilterViewModelBase> _filters;
        private List<FilterConnection> _connections;
        /// <summary>
        /// Stays null when no IWindowController is registered in the container.
        /// </summary>
        private IWindowController _windowController;
        private Framework.Infrastructure.ILog _log;
        private string _layoutSettingsString;
        private IDispatcherHelper _dispatcherHelper;
        private Framework.Infrastructure.Event.IEventDispatcher _eventDispatcher;

        public GridLayoutViewModel Layout { get; set; }

        [SLPropertyGrid.Browsable(false)]
        public bool BusyIndicatorActive
        {
            // Raises no change notification of its own; the execution paths notify
            // BusyIndicatorActive after they clear IsBusy.
            get { return base.IsBusy && this.ShowBusyIndicatior; }
        }

        public bool ShowBusyIndicatior
        {
            get { return _showBusyIndicatior; }
            set { _showBusyIndicatior = value; }
        }

        /// <summary>
        /// Starts as true, but the constructor always overwrites it from the filters.
        /// </summary>
        private bool _showBusyIndicatior = true;

        [SLPropertyGrid.Browsable(false)]
        public List<FilterViewModelBase> Filters { get { return _filters; } }

        public SolidColorBrush BackgroundColor { get; set; }
        public bool UseToolbar { get; set; }

        /// <summary>
        /// Invoked after every filter chain run; on the server this happens inside the execution
        /// lock, on the client on the background task's thread.
        /// </summary>
        public Action<GridReportViewModel> ReportExecuted { get; set; }

        // This is the local timestamp when the view is viewed.
        public DateTime ViewedTimestamp = RSDateTime.Now;

        /// <summary>
        /// Empty or null means no override, and the constructor then skips OverrideFilterSettings.
        /// </summary>
        private string _overrideSettings = "";

        public bool IsPrintable
        {
            get
            {
                bool returnValue = true;

                // Only the "IsPrintable" parameter matters, and its ToString is parsed, so the
                // string "False" or the bool false both give false.
                if (this.Parameters.ContainsKey("IsPrintable"))
                {
                    object value = this.Parameters["IsPrintable"];
                    if (value != null)
                    {
                        // TryParse sets returnValue to false when parsing fails, so a value such
                        // as "yes" makes the report not printable, while a missing key or a null
                        // value keeps true.
                        bool.TryParse(value.ToString(), out returnValue);
                    }
                }

                return returnValue;
            }
        }

        // misc..
        DateTime reportOpenedTimestamp = DateTime.Now;
        int _maxCachedModels = 15;
        /// <summary>
        /// Used only as the monitor for f_RequestFilterExecution; its text has no meaning in the
        /// code.
        /// </summary>
        private string reportExecuteLock = "pojkar dansar runt granen";
        private List<PrintObject> localPrintObjects = new List<PrintObject>();

        List<ReportCollectionFilterViewModel> reportCollections = new List<ReportCollectionFilterViewModel>();
        List<ReportCollectionCanvasViewModel> reportCollectionCanvases = new List<ReportCollectionCanvasViewModel>();
        List<object> reportTemplates = new List<object>();
        /// <summary>
        /// Monitor object for WakingUp.
        /// </summary>
        string lockAndLoad = "kalle";

        readonly Dictionary<FilterViewModelBase, bool> _nestedHostNotifyProgress = new Dictionary<FilterViewModelBase, bool>();     

        public GridReportViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem reportViewItem, bool useToolBar, string overrideInitialSettingsString, object parameters, PageMenuItem page = null)
            : base(container)
        {
            // Busy from the start until an execution clears it; the dynamic cast lets
            // TrySetParameters pick its overload from the runtime type of parameters.
            IsBusy = true;
            TrySetParameters((dynamic)parameters);
            _dispatcherHelper = dispatcherHelper;
            _environment = Framework.UI.Model.Environment.Current;
            this.filterModelPropChangedHandler = new PropertyChangedEventHandler(this.filterModel_PropertyChanged);

            if (container.IsRegistered<IWindowController>())
            {
                _windowController = container.Resolve<IWindowController>();
            }

            _renderContext = new RenderContext { DesignTimeMode = false };
            _container = container;
            _overrideSettings = overrideInitialSettingsString;
            _log = _container.Resolve<Framework.Infrastructure.ILog>();
            _eventDispatcher = container.Resolve<Framework.Infrastructure.Event.IEventDispatcher>();

            // ExecuteIfFiltersReady runs once the view has loaded, not here in the constructor.
            ViewLoaded += GridReportViewModel_ViewLoaded;

            dynamic dynamicReportItem = reportViewItem;
            this.UseToolbar = useToolBar;
            this.BackendInstance = reportViewItem;

            // note that reportMenu should not be needed on server and might not always have been loaded
            this.reportMenu = _environment.Model.GetItems(RSEntityTypes.RSMenuItem, true)
                .Cast<dynamic>()
                .Where(x => page != null && x.Page != null && x.Page.URL == page.URL)
                .FirstOrDefault();

            // A report view takes its template from its ReportTemplate property. An item whose
            // base or entity type is a template is its own template. Any other type loads neither.
            if (reportViewItem.EntityTypeID == RSEntityTypes.RSReportView)
            {
                this.ReportTemplateItem = dynamicReportItem.ReportTemplate;
                LoadReportView(dynamicReportItem);
            }
            else if (reportViewItem.BaseTypeID == RSEntityTypes.RSReportTemplate || reportViewItem.EntityTypeID == RSEntityTypes.RSReportTemplate)
            {
                this.ReportTemplateItem = reportViewItem;
                LoadReportTemplate(dynamicReportItem);
            }

            // Overrides are applied after the view or template is loaded and before LoadLayout.
            if (!string.IsNullOrEmpty(_overrideSettings))
                OverrideFilterSettings(_overrideSettings);

            NotifyPropertyChangedGUI(() => this.BackgroundColor);

            LoadLayout();

#pragma warning disable CS0618 // Type or member is obsolete
            // A layout editor filter decides the busy indicator alone. Without one, the indicator
            // shows only if some filter both wants it and stays visible during rendering; for
            // example, two filters where only one has both flags set still give true.
            FilterViewModelBase layoutFilter = _filters.FirstOrDefault(x => x is LayoutEditorViewModel);

            if (layoutFilter != null)
                ShowBusyIndicatior = layoutFilter.ShowBusyIndicatior;
            else
            {
                bool anyVisible = _filters.FirstOrDefault(f => f.ShowBusyIndicatior && f.VisibleDuringRendering) != null;

                if (anyVisible)
                    ShowBusyIndicatior = true;
                else
                    ShowBusyIndicatior = false;
            }
#pragma warning restore CS0618 // Type or member is obsolete

            // Any exception here is swallowed, so a data store that is not an RSClient, or a
            // failed resolve, never stops construction.
            try
            {
                RSClient c = container.Resolve<IDataStore>() as RSClient;
                if (c != null && Framework.UI.Model.Environment.Current.ApplicationState.AppType == ApplicationType.Client && !c.IsPostInitCompleted)
                {
                    // Throttles the alert to at most one every 30 seconds while the client's
                    // post-init has not completed.
                    if (_lastPostInitWarding < DateTime.Now.AddSeconds(-30))
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(Framework.UI.Model.Environment.Current.GetLanguageString("SYSTEM_POSTINIT_NOT_DONE:sv-SE|Programmet laddar fortfarande data\nRapporterna kan eventuellt visa fel|en-EN|The applications is still loading data\nThe information in the report may be wrong", false));
                        _lastPostInitWarding = DateTime.Now;
                    }
                }
            }
            catch { } // not RS-client

        }

        /// <summary>
        /// Static, so the 30-second throttle is shared by every report view model; MinValue makes
        /// sure the first warning always shows.
        /// </summary>
        private static DateTime _lastPostInitWarding = DateTime.MinValue;

        public int MillisecondsToOpen;
        private int totalMillisecondLoadDuration;
        private object ReportTemplateItem;

        private IRSProxyItem reportMenu;
        private IRSProxyItem newMenu;
        private IRSProxyItem newReport;
        private dynamic _reportItem;
        public IRSProxyItem BackendInstance;

        /// <summary>
        /// Execution on view load is left to ExecuteIfFiltersReady, which decides whether the
        /// filters can run yet.
        /// </summary>
        private void GridReportViewModel_ViewLoaded(object sender, EventArgs e)
        {                
            ExecuteIfFiltersReady();
        }

        /// <summary>
        /// Gates WakingUp; it is read here but not set in the code shown.
        /// </summary>
        private bool InitialLoadComplete;

        public bool HasCompletedInitialLoad
        {
            get { return InitialLoadComplete; }
        }

        private TaskCompletionSource<bool> _renderReadyTcs;
        private int _renderReadyPollStarted;
        private int previousDirtyCount;
        private bool isDirty;

        /// <summary>
        /// Handler for a filter's request to run its chain; the requesting filter is the sender.
        /// </summary>
        protected void f_RequestFilterExecution(object sender, FilterViewModelBase.RequestExecutionEventArgs e)
        {
            // On the server this serializes whole chain executions. On the client the lock only
            // covers starting the task, so two chains can still run at once.
            lock (reportExecuteLock)
            {
                FilterViewModelBase senderFilter = sender as FilterViewModelBase;

                // The server path is fully synchronous, so the caller returns only after the
                // chain, the callback and TryCompleteRenderReady have finished.
                if (_environment.IsServer)
                {
                    _log.Information("Server ExecuteChain start from " + senderFilter?.Name + " (" + senderFilter?.GetType().Name + "). " + GetRenderReadinessDiagnostics(), "ReportRenderService");
                    base.IsBusy = true;
                    senderFilter.ExecuteChain();
                    base.IsBusy = false;
                    NotifyPropertyChangedGUI(() => BusyIndicatorActive);
                    _log.Information(string.Format("Server ExecuteChain done from {0} ({1}). {2} ReportExecuted={3}", senderFilter?.Name, senderFilter?.GetType().Name, GetRenderReadinessDiagnostics(), ReportExecuted != null), "ReportRenderService");
                    if (ReportExecuted != null)
                    {
                        ReportExecuted(this);
                    }
                    else
                    {
                        // A null callback is logged rather than treated as an error, and render
                        // readiness is still attempted afterwards.
                        _log.Warning("Server ExecuteChain finished but ReportExecuted was null (handler not attached or already consumed). " + GetRenderReadinessDiagnostics(), "ReportRenderService");
                    }
                    TryCompleteRenderReady();
                }
                else
                {
                    // The client path keeps the UI thread free while the chain runs.
                    Task.Factory.StartNew(() =>
                    {
                        base.IsBusy = true;
                        senderFilter.ExecuteChain();

                        // IsBusy is cleared on the dispatcher with a 60-second timeout.
                        // ReportExecuted then runs back on the background thread, not on the UI
                        // thread.
                        _dispatcherHelper.InvokeSynchronized(() =>
                        {
                            base.IsBusy = false;
                            NotifyPropertyChanged(() => BusyIndicatorActive);
                        }, timeoutInMs: 60000);

                        if (ReportExecuted != null) ReportExecuted(this);
                        TryCompleteRenderReady();
                    });
                }
            }
        }

        /// <summary>
        /// Every filter is put to sleep, with no readiness check, unlike WakingUp.
        /// </summary>
        protected override void GoingToSleep()
        {
            foreach (FilterViewModelBase _filter in _filters)
                _filter.Sleep();
        }

        protected override void WakingUp()
        {
            // Without this gate, a wake before the initial load or before the filters are ready
            // would reach the filters; in that case nothing happens.
            lock (lockAndLoad)
            {
                if (InitialLoadComplete && FiltersReady())
                {
                    // Every filter gets Wakeup before any gets OnReportLoaded; on the client this
                    // order holds inside one background task.
                    if (_environment.IsServer)
                    {
                        foreach (FilterViewModelBase _filter in _filters)
                            _filter.Wakeup();

                        _filters.ForEach(f => f.OnReportLoaded());
                    }
                    else
                    {
                        Task.Factory.StartNew(() =>
                        {
                            foreach (FilterViewModelBase _filter in _filters)
                                _filter.Wakeup();

                            _filters.ForEach(f => f.OnReportLoaded());
                        });
                    }
                }
            }
        }
    }
}
