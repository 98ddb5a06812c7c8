/*
 * Hosts a report collection inside a filter. It builds a tab container of child grid report view
 * models keyed by collection instance and passes every assigned data Source to the current model's
 * input and to the models shown in external windows. Each model that receives data is stamped with
 * a shared Guid. InitContainer builds the container once under a lock, turns the saved content
 * path into tab IDs and selects the matching tabs. DisposeReport closes the windows, detaches
 * handlers and disposes the resolved models. A change on the output re-runs the filter through the
 * dispatcher helper.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DataRepositoryShared;
using System.Xml.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Replaced by a new Guid on every Source assignment and copied into _modelDataStamps for
        /// each model that receives that data.
        /// </summary>
        private Guid _currentDataStamp = Guid.Empty;
        /// <summary>
        /// Created once in the constructor, so the same delegate instance can be attached to an
        /// output and detached from it again.
        /// </summary>
        private EventHandler<FilteredSourceChangedArgs> _outputChangedHandler;
        private GridReportViewModel _currentModel;
        private DataTemplate _horizontalTabTemplate;
        private DataTemplate _verticalTabTemplate;


        /// <summary>
        /// Child report view models keyed by collection instance; DisposeReport disposes and
        /// removes each entry.
        /// </summary>
        private Dictionary<CollectionInstance, GridReportViewModel>
        _resolvedModels = new Dictionary<CollectionInstance, GridReportViewModel>();

        /// <summary>
        /// Last data stamp given to each model; an entry is removed together with its model in
        /// DisposeReport.
        /// </summary>
        private Dictionary<GridReportViewModel, Guid> _modelDataStamps = new Dictionary<GridReportViewModel, Guid>();

        private Dictionary<CollectionInstance, List<CollectionInstance>>
        _contentPath = new Dictionary<CollectionInstance, List<CollectionInstance>>();

        /// <summary>
        /// Detached windows that show a report; their models also receive Source and take part in
        /// ChildReportViewModels and PrintableObjects.
        /// </summary>
        private Dictionary<Window, WindowModel> _externalWindows = new Dictionary<Window, WindowModel>();

        /// <summary>
        /// Resolved models followed by external-window models, with null models filtered out.
        /// </summary>
        internal IEnumerable<GridReportViewModel> ChildReportViewModels
        {
            get
            {
                return this._resolvedModels.Values.Concat(
                    this._externalWindows.Values.Select(w => w.Model)).Where(vm => vm != null);
            }
        }

        private IRSProxyItem _selectedTemplate;
        /// <summary>
        /// Default of 3, replaced by the REPORT_MAX_CACHED configuration value when one is set.
        /// </summary>
        private int _maxCachedCollections = 3;
        public ReportCollectionFilterViewModel(IUnityContainer container,
                                           IDispatcherHelper dispatcherHelper,
                                            IRSProxyItem item, RenderContext context) :
                   base(container, dispatcherHelper, item, context, true)
        {
            this._outputChangedHandler = new EventHandler<FilteredSourceChangedArgs>(this.output_FilteredSourceChanged);
            if (this.HasBackend)
            {
                // Only a new backend instance gets the default 400 by 300 size with zero border
                // and padding.
                if (this.BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 300;
                    this.BorderThickness = new Thickness(0);
                    this.Padding = new Thickness(0);
                }
            }
            this._reportContainer = new Grid();
            string tmp = this.container.Resolve<IEnvironment>().GetConfigValue(null, "REPORT_MAX_CACHED");
            
            if (!String.IsNullOrWhiteSpace(tmp))
            {
                try
                {
                    // When the text is not a whole number, TryParse sets the out value to 0, so
                    // the default of 3 is replaced by 0.
                    int.TryParse(tmp, out this._maxCachedCollections);
                }
                catch
                {

                }
            }
        }
        private Dictionary<Guid, String> _collectionSettingsToLoad = new Dictionary<Guid, string>();
        /// <summary>
        /// Any entry here makes IsDirty return true.
        /// </summary>
        private Dictionary<Guid, String> _deviantSettings = new Dictionary<Guid, string>();
        private String _savedCollectionPosition = "";
        private String _reportCollectionSettings = "";

        /// <summary>
        /// Print objects of the current model come first, then those of each external window's
        /// model; the list is empty when there are none.
        /// </summary>
        public List<PrintObject> PrintableObjects{
            get 
            {
                List<PrintObject> result = new List<PrintObject>();
                if (this._currentModel != null)
                {
                    result.AddRange(this._currentModel.PrintableObjects);
                }

                foreach (WindowModel model in this._externalWindows.Values)
                {
                    if (model.Model != null) result.AddRange(model.Model.PrintableObjects);
                }
                return result;
            }
        } 

        /// <summary>
        /// The setter writes only the base flag, so setting false still returns true while
        /// _deviantSettings holds entries.
        /// </summary>
        public new bool IsDirty
        {
            get
            {
                return base.IsDirty || this._deviantSettings.Count > 0;
            }
            set
            {
                base.IsDirty = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.DisposeReport();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Windows are closed first, then handlers are detached, then references are cleared and
        /// the models are disposed.
        /// </summary>
        private void DisposeReport()
        {
            this._externalWindows.Keys.ToList().ForEach(x => x.Close());
            this.DetachEventHandlers();
            if (this._currentModel != null)
            {
                this._currentInput = null;
                this._currentOutput = null;
                this._currentModel = null;
            }

            // Iterates over a ToList copy because entries are removed from the dictionary inside
            // the loop.
            foreach (var kvp in this._resolvedModels.ToList())
            {
                kvp.Value?.Dispose();
                if (this._resolvedModels.ContainsKey(kvp.Key)) this._resolvedModels.Remove(kvp.Key);
                if(kvp.Value != null && this._modelDataStamps.ContainsKey(kvp.Value)) this._modelDataStamps.Remove(kvp.Value);
            }
        }

        public bool RenderSubReport
        {
            get
            {
                if (this.Context == null) return false; // Just to be safe if there's no context defined
                // True outside design time, or in design time when a template preview is
                // requested.
                return (!this.Context.DesignTimeMode || this._previewTemplate);
            }
        }

        private Boolean _previewTemplate = false;
        [FilterSetting]
        public IRSProxyItem SelectedCollection
        {
            get
            {
                return this._selectedTemplate;
            }
            set
            {
                if (this._selectedTemplate != value)
                {
                    this._selectedTemplate = value;
                    this.NotifyPropertyChangedGUI<object>(()=> this.SelectedCollection);
                }
            }
        }

        public IEnumerable<IRSProxyItem> AvailableCollections
        {
            get
            {
                return model.GetItems(RSEntityTypes.RSReportCollection, true);
            }
        }

        private ExternalSourceViewModel _currentInput = null;
        private ExternalDestinationViewModel _currentOutput;
        private object _builtContainer = null;
        /// <summary>
        /// Re-runs the filter through the dispatcher helper rather than directly on the event's
        /// thread.
        /// </summary>
        private void output_FilteredSourceChanged(object sender, FilteredSourceChangedArgs e)
        {
            this.dispatcherHelper.Invoke(() => 
            {
                this.ExecuteFilter();
            });
        }

        /// <summary>
        /// No filtering happens at this level; the filtered source is the source itself.
        /// </summary>
        public override IEnumerable<ReportDataItem> FilteredSource => this.Source;

        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                // Null until a current input exists.
                if (this._currentInput != null) return this._currentInput.Source;
                return null;
            }
            set
            {
                // A new stamp is made on every assignment, even when it is not recorded for any
                // model.
                this._currentDataStamp = Guid.NewGuid();
 
                // While loading or without a current model, the value is only kept in _lastSource.
                if (!this.IsLoading && this._currentModel != null)
                {
                    this._modelDataStamps[this._currentModel] = this._currentDataStamp;
                    if (this._currentInput != null)
                    {
                        this._currentInput.Source = value;
                    }
                    // Only windows that have an input receive the data and the stamp.
                    foreach (WindowModel windowModel in this._externalWindows.Values)
                    {
                        if (windowModel.Input != null)
                        {
                            this._modelDataStamps[windowModel.Model] = this._currentDataStamp;
                            windowModel.Input.Source = value;
                        }
                    }
                }
                this._lastSource = value;
            }
        }

        private IEnumerable<ReportDataItem> _lastSource;
        Grid _reportContainer = null;

        public override string Name
        {
            get
            {
                return "Report Collection";
            }
        }
        /// <summary>
        /// Semicolon-separated Guids of the selected tab contents. For example, "a;;b" where only a
        /// parses as a Guid yields one ID: the empty entry is dropped and b fails TryParse.
        /// </summary>
        private String _currentContentPath = "";
        private string containerLock = "dam son";
        private List<Guid> SelectedTabContentIDs = new List<Guid>();

        /// <summary>
        /// Returns null in design time or before the view is loaded, and returns the cached
        /// container once it has been built, so the build runs at most once until _builtContainer
        /// is cleared.
        /// </summary>
        public object InitContainer()
        {
            lock (containerLock)
            {
                if ((this.Context != null && this.Context.DesignTimeMode)) return null;
                if (!base.ViewIsLoaded) return null;
                if (this._builtContainer != null) return this._builtContainer;

                this.FetchTemplates();
                // Handlers are detached and the hooked list is reset before the build, so
                // HookTabChanged can attach to the new tab controls.
                this.DetachEventHandlers();

                this._hookedElements = new List<object>();
                CollectionInstance currentInstance = new CollectionInstance()
                {
                    Collection = this.SelectedCollection
                };
                this.SelectedTabContentIDs = new List<Guid>();
                if (!String.IsNullOrWhiteSpace(this._currentContentPath))
                    foreach (String val in _currentContentPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Guid g = Guid.Empty;
                    if (Guid.TryParse(val, out g))
                    {
                        this.SelectedTabContentIDs.Add(g);
                    }
                }
                if (env.IsServer)
                {
                    // On the server the build and tab selection run through the dispatcher
                    // helper's synchronized invoke, with 60000 as its timeout argument.
                    this.dispatcherHelper.InvokeSynchronized(() => 
                    {
                        this._builtContainer = this.BuildContainer(currentInstance);
                        SelectTab(this._builtContainer as RadTabControl);
                    }, 60000);
                }
                else
                {
                    this._builtContainer = this.BuildContainer(currentInstance);
                    this.SelectTab(this._builtContainer as RadTabControl);
                }
                return this._builtContainer;
            }
        }

        /// <summary>
        /// Null without a selected collection; otherwise the container from InitContainer, which
        /// builds it on first access.
        /// </summary>
        public object BuiltContainer
        {
            get
            {
                if (this.SelectedCollection == null) return null;
                return this.InitContainer();
            }
        }

        /// <summary>
        /// Hides the base flag: reads true only once the container has also been built.
        /// </summary>
        public bool ViewIsLoaded
        {
            get
            {
                return base.ViewIsLoaded && this._builtContainer != null;
            }
            set
            {
                base.ViewIsLoaded = value;
            }
        }

        /// <summary>
        /// Walks nested tab controls recursively and matches each item's Tag.Collection.ID against
        /// SelectedTabContentIDs. When several items match, the last one stays selected; when none
        /// matches, the first item is selected.
        /// </summary>
        private void SelectTab(RadTabControl container)
        {
            bool selectedTab = false;
            foreach (dynamic item in container.Items)
            {
                if (this.SelectedTabContentIDs.Contains(item.Tag.Collection.ID))
                {
                    container.SelectedItem = item;
                    selectedTab = true;
                }
                if ((item as RadTabItem).Content is RadTabControl)
                {
                    this.SelectTab((item as RadTabItem).Content as RadTabControl);
                }
            }
            if (!selectedTab && container.Items.Count > 0)
            {
                container.SelectedItem = container.Items[0];
            }
        }

        /// <summary>
        /// True only when a collection is selected but neither child models nor the container exist
        /// yet.
        /// </summary>
        internal override Boolean HasPendingNestedReports
        {
            get
            {
                if ((this.ChildReportViewModels.Count()) > 0) return false;
                if (this.SelectedCollection == null) return false; // No collection has been selected, so no nested reports are expected 
                if (this._builtContainer != null) return false; // The gui templates are loaded
                return true; //No children nested reports are loaded and collection template has been specified
            }
        }

        internal override void OnReportLoaded()
        {
            // Raising the change for BuiltContainer makes bound views read it, which runs
            // InitContainer.
            this.NotifyPropertyChangedGUI<Object>(() => this.BuiltContainer);
            if(env.IsServer)
            {
                // On the server, the first resolved instance becomes the main focused model if it
                // is not already; when none is resolved, an error is logged.
                CollectionInstance currentInstance = (this._resolvedModels.Keys.FirstOrDefault());
                if (currentInstance != null)
                {
                    dynamic reportModel = this.FetchReportViewModel(currentInstance);
                    if (this._currentModel != reportModel)
                    {
                        this.SetMainFocusedModel(reportModel);
                    }
                }
                else
                {
                    env.Log.Error("ReportCollectionFilterViewModel: Could not find resolved model!", "ReportRenderService");
                }
            }
            base.OnReportLoaded();
        }

        private List<object> _hookedElements = new List<object>();
        private void HookTabChanged(RadTabControl tab)
        {
            // _hookedElements guards against attaching the same handlers twice to one tab control.
            if (!this._hookedElements.Contains(tab))
            {
                tab.SelectionChanged += tab_SelectionChanged;
                tab.PreviewSelectionChanged += tab_PreviewSelectionChanged;
                this._hookedElements.Add(tab);
            }
        }
    }
}
