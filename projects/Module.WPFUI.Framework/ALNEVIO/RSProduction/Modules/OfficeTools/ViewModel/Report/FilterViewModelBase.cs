/*
 * Holds the shared state for report filter view models: an unfiltered Source, a FilteredSource
 * that subclasses produce in ApplyFilter, and flags for execution, busy state, dirtiness and
 * whether the source changed since the last filtering. The constructor resolves services from the
 * Unity container. The type resolver and data model go into static fields, so they are resolved
 * once and reused by later instances while non-null. It can then load saved settings from the
 * backend instance and finally subscribes the instance to its own PropertyChanged event.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Newtonsoft.Json.Linq;
using ALNEVIO.RSProduction.Framework.Data;
#endregion

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, Filters.IFilterViewModel 
    {
        #region global variables
        public IEnvironment env;
        public IPythonHost python;
        protected IUnityContainer container = null;
        protected bool cancelExecution;
        protected IDispatcherHelper dispatcherHelper;
        protected bool isExecuting;
        protected bool sourceChangedSinceLastFiltering;
        protected bool useDiffSource;
        /// <summary>
        /// Static and shared by every filter instance; the first constructor run fills it from the
        /// container.
        /// </summary>
        private static ITypeResolver typeResolver;
        private bool cancelExecutionOnNoDiff;
        private bool hasExecuted;
        private int numberOfExecutions;
        private PropertyChangedEventHandler propertyChangedEventHandler;
        private bool toBeExecuted;
        private bool isDirty;
        private bool parentReportLoaded;
        private int executions;
        private FilterError lastError;
        private bool isExposed;
        private int exposeOrder;
        private bool disableFilterExecution;
        protected bool _executeOnReportLoaded;
        private JObject jsonObject;
        /// <summary>
        /// Static like typeResolver, so all filters share one data model instance.
        /// </summary>
        protected static IDataModel model;
        protected bool allowExecution = true;
        protected IEnumerable<ReportDataItem> filteredSource = new List<ReportDataItem>();
        protected bool initializing = true;
        protected IEnumerable<ReportDataItem> source = new List<ReportDataItem>();
        private readonly object isExecutingLock = new object();
        private List<FilterViewModelBase> childFilters = new List<FilterViewModelBase>();
        private List<DiffReportDataItem> diffSource = new List<DiffReportDataItem>();
        /// <summary>
        /// Baseline that IsDirty compares with GetSettingsString(); when the two strings match, the
        /// filter is never reported dirty.
        /// </summary>
        private string settingsCompareString = "";
        protected string _jsonSettings = "{\"booleanValue\":false}";
        #endregion

        /// <summary>
        /// Subclasses implement the actual filtering here, working from Source (or DiffSource) and
        /// producing FilteredSource.
        /// </summary>
        protected abstract void ApplyFilter();

        #region constructors
        public FilterViewModelBase(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context, bool loadFilterSettings = true) :
            base(container, item, context)
        {
            // The debug view model is only created when report debugging is switched on in the
            // global environment; otherwise FilterDebug stays null.
            if(ShowDebug)
            {
                dynamic t = null;
                // Without a backend or an item, the debug view model gets a null template instead
                // of the first ReportTemplate entry.
                if (HasBackend && item != null)
                    t = (((dynamic)item).ReportTemplate as RSReferenceCollectionBase).FirstOrDefault();
                FilterDebug = new FilterDebugViewModel(dispatcherHelper, container, t);                
            }

            // Only assigns when the field is still unset.
            if (this.container == null)
                this.container = container;

            if (typeResolver == null)
                typeResolver = container.Resolve<ITypeResolver>();
          
            if (this.dispatcherHelper == null)
                this.dispatcherHelper = dispatcherHelper;

            if (model == null)
                model = container.Resolve<IDataModel>();

            // Unlike typeResolver and model, env and python are instance fields, so each filter
            // resolves its own reference.
            if (env == null)
                env = container.Resolve<IEnvironment>();

            if (python == null)
                python = container.Resolve<IPythonHost>();

            // Passing false skips reading backend defaults here; the loader is protected, so a
            // subclass can call it later.
            if (loadFilterSettings)
                LoadBackendInstanceFilterSettings();

            // The delegate is kept in a field, so the same handler instance can be referenced
            // again after subscribing.
            propertyChangedEventHandler = new PropertyChangedEventHandler(FilterViewModelBase_PropertyChanged);
            this.PropertyChanged += propertyChangedEventHandler;
        }
        #endregion

        #region properties
        public FilterDebugViewModel FilterDebug { get; set; }
        /// <summary>
        /// Read live from the global environment on every access, not cached per filter.
        /// </summary>
        public bool ShowDebug { get { return Framework.UI.Model.Environment.Current.ReportDebugging; } }
        GridReportViewModel parentReport;
        public GridReportViewModel ParentReport
        {
            get { return parentReport; }
            set
            {
                if (parentReport != value)
                    parentReport = value;
            }
        }
        protected void LoadBackendInstanceFilterSettings()
        {
            // Settings are only parsed for persisted instances: not new and with a non-empty
            // EntityTypeID.
            if (BackendInstance != null &&
                !BackendInstance.IsNew &&
                BackendInstance.EntityTypeID != Guid.Empty)
            {
                ParseSettings(BackendInstance.DefaultSettings);
            }
        }
        #endregion
        #region events
        public event EventHandler<FilteredSourceChangedArgs> FilteredSourceChanged;
        public event EventHandler<RequestExecutionEventArgs> RequestFilterExecution;

        public override void NotifyPropertyChangedGUI(Expression<Func<object>> propertyExpression)
        {
            base.NotifyPropertyChangedGUI(propertyExpression);
        }

        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();
            // Set only after the base class has handled the report-loaded event.
            parentReportLoaded = true;
        }
        internal virtual bool HasPendingNestedReports
        {
            // Defaults to false; derived filters may override it to report nested reports still
            // loading.
            get { return false; }
        }
        /// <summary>
        /// Raises GUI notifications for both collections without changing them, so bindings re-read
        /// the current values.
        /// </summary>
        internal void NotifyBoundSourceChanged()
        {
            NotifyPropertyChangedGUI(() => Source);
            NotifyPropertyChangedGUI(() => FilteredSource);
        }
        #endregion



        #region properties
        [System.ComponentModel.Browsable(false)]
        public bool BusyIndicatorActive
        {
            // True only while the filter is busy and the busy indicator is enabled.
            get { return IsBusy && ShowBusyIndicatior; }
        }

        [FilterSetting(true)]
        [Category("Behind the scenes")]
        public bool CancelExecutionOnNoDiff {
            get { return (cancelExecutionOnNoDiff); }
            set
            {
                // Notification is raised only on an actual change of value.
                if(cancelExecutionOnNoDiff != value)
                {
                    cancelExecutionOnNoDiff = value;
                    NotifyPropertyChanged(() => CancelExecutionOnNoDiff);
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public List<FilterViewModelBase> ChildFilters { get => childFilters; set => childFilters = value; }

        [System.ComponentModel.Browsable(false)]
        public virtual IEnumerable<ReportDataItem> FilteredSource
        {
            get { return filteredSource; }
            // Unlike Source, assigning here raises no change notification;
            // NotifyBoundSourceChanged can be used to refresh bindings.
            set
            {
                filteredSource = value;
            }
        }


        [System.ComponentModel.Browsable(false)]
        public bool HasExecuted
        {
            get { return hasExecuted; }
            set
            {
                if (hasExecuted != value)
                {
                    hasExecuted = value;
                    // The notification is sent through dispatcherHelper, so this flag can be set
                    // from a worker thread.
                    dispatcherHelper.Invoke(new Action(() => { NotifyPropertyChangedGUI(() => HasExecuted); }));
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsConnected { get; set; }

        [System.ComponentModel.Browsable(false)]
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                // A request to mark dirty is turned into false when the current settings string
                // equals the baseline. For example, changing a setting and then changing it back
                // produces the baseline string again, so IsDirty ends up false.
                if (value && string.Compare(settingsCompareString, this.GetSettingsString()) == 0)
                    value = false;

                if (value != isDirty)
                {
                    isDirty = value;
                    NotifyPropertyChangedGUI(() => IsDirty);
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public object LayoutInstance { get; set; }

        [System.ComponentModel.Browsable(false)]
        public ReportDataItem List { get; set; }

        [System.ComponentModel.Browsable(false)]
        public virtual IEnumerable<ReportDataItem> Source
        {
            get { return source; }
            set
            {
                // Every assignment notifies and flags the filter for refiltering, even when the
                // same collection is assigned again.
                source = value;
                NotifyPropertyChangedGUI(() => Source);
                // Raised after the notification; it records that FilteredSource no longer matches
                // Source.
                sourceChangedSinceLastFiltering = true;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public virtual bool ToBeExecuted
        {
            get { return toBeExecuted; }
            set
            {
                toBeExecuted = value;
                // IsBusy mirrors this flag: queuing the filter for execution shows it as busy, and
                // clearing the flag clears busy.
                if (value)
                {
                    IsBusy = true;
                }
                else
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Per-item diff entries, kept alongside Source for filters that work from differences.
        /// </summary>
        protected List<DiffReportDataItem> DiffSource { get => diffSource; set => diffSource = value; }
        #endregion

    }
}
