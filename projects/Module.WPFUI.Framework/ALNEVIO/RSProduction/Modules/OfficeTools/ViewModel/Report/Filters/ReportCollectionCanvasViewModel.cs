/*
 * Hosts one grid report inside a report-collection canvas and switches it whenever an attached
 * ReportCollectionTreeViewModel changes its CurrentReport. Report view models are built through
 * the Unity container on the dispatcher. They are cached by proxy item, and the least recently
 * viewed one is disposed when the cache grows past the configured limit. Incoming data is kept in
 * LastSource and tagged with a fresh Guid stamp, so a cached report gets the data again only when
 * its stamp is stale. Per-report filter settings are written to and read from an XML
 * ReportCollectionSettings string, which seeds newly created reports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Practices.Unity;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class ReportCollectionCanvasViewModel: FilterViewModelBase
    {
        #region Private fields
		// Report collections were not able to render reports if loaded for rendering outside of the sceenario loaded
		bool _onReportLoadedForRender = false;
		
	    /// <summary>
	    /// Limit for the report cache. The default of 5 is replaced by REPORT_MAX_CACHED when that
	    /// config value is present.
	    /// </summary>
	    private int _maxCachedCollections = 5;
	    /// <summary>
	    /// Cache of created report view models. Their ViewedTimestamp decides which one is evicted
	    /// first.
	    /// </summary>
	    private readonly Dictionary<IRSProxyItem, GridReportViewModel> _cachedReports = new Dictionary<IRSProxyItem, GridReportViewModel>();
	    /// <summary>
	    /// Stamp of the data each cached report last received. When it differs from
	    /// currentDataStamp, that report is handed LastSource again on activation.
	    /// </summary>
	    private readonly Dictionary<GridReportViewModel, Guid> _modelDataStamps = new Dictionary<GridReportViewModel, Guid>();
	    /// <summary>
	    /// Replaced by a new Guid on every Source assignment. It stays Guid.Empty until data first
	    /// arrives, so new reports (also stamped Empty) are not fed before that.
	    /// </summary>
	    private Guid currentDataStamp = Guid.Empty;
	    private ReportCollectionTreeViewModel _attachedFilter;
        
        private string _attachedFilterSignature = "";
        private string _reportCollectionSettings = "";

        private FilterViewModelBase _currentInput;
        private GridReportViewModel _currentReportViewModel;
        /// <summary>
        /// Last data assigned to Source, recorded even while loading, so it can be replayed by
        /// ApplyFilter or when switching reports.
        /// </summary>
        private IEnumerable<ReportDataItem> LastSource;
        /// <summary>
        /// Collection XML fragments keyed by Guid, parsed from persisted settings and used only to
        /// seed reports as they are created.
        /// </summary>
        private Dictionary<Guid, string> collectionSettingsToLoad = new Dictionary<Guid, string>();
        /// <summary>
        /// Serialized settings per report ID that the settings string writes out. Entries outlive
        /// cache eviction, and any entry makes IsDirty true.
        /// </summary>
        private Dictionary<Guid, string> deviantSettings = new Dictionary<Guid, string>();
        #endregion

        #region Constructor
        public ReportCollectionCanvasViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context) : base(container, dispatcherHelper, item, context, true)
        {
			
            // Layout defaults and the default signature apply only to a newly created backend
            // item; a loaded item keeps its stored values.
            if (HasBackend && BackendInstance.IsNew)
            {
				Width = 400;
                Height = 300;
                BorderThickness = new Thickness(0);
                Padding = new Thickness(5);
                AttachedFilterSignature = "Filter 1";
            }

            var str = container.Resolve<IEnvironment>().GetConfigValue(null, "REPORT_MAX_CACHED");
            if (!string.IsNullOrWhiteSpace(str))
            {
                try
                {
                    // TryParse writes its out argument even when it fails, so a non-numeric config
                    // value sets the limit to 0.
                    int.TryParse(str, out _maxCachedCollections);
                }
                catch
                {
                    // Fails quietly
                }
            }
        }
        #endregion

        #region Public Properties

        internal IEnumerable<GridReportViewModel> ChildReportViewModels
	    {
	        get
	        {
	            // Snapshot of the cached report view models, with null entries skipped.
	            // HasPendingNestedReports uses it to tell whether any child exists yet.
	            return _cachedReports.Values.Where((vm) => vm != null);
	        }
	    }
	    public ReportCollectionTreeViewModel AttachedFilter
        {
            get
            {
                return _attachedFilter;
            }
            set
            {
                if (value != _attachedFilter)
                {
                    // The old filter is unhooked before the new one is hooked, so only one tree
                    // ever drives this canvas.
                    UnhookSelectionEvents(_attachedFilter);
                    if (value != null)
                    {
                        HookSelectionEvents(value);
                        // Shows the tree's current selection immediately. This runs before
                        // _attachedFilter is assigned, and assigning null leaves the current
                        // report shown.
                        SetReport(value.CurrentReport);
                    }
                    _attachedFilter = value;
                }
            }
        }
        
	    #region Private methods

	    private void UnhookSelectionEvents(ReportCollectionTreeViewModel filter)
	    {
	        if (filter != null)
	        {
	            filter.PropertyChanged -= CurrentReport_PropertyChanged;
	        }
	    }
	    private void HookSelectionEvents(ReportCollectionTreeViewModel filter)
	    {
	        if (filter != null)
	        {
	            filter.PropertyChanged += CurrentReport_PropertyChanged;
	        }
	    }

	    protected override void Dispose(bool disposing)
	    {
            // Detaching from the tree and from the current report stops further events from
            // reaching this object after disposal.
            UnhookSelectionEvents(_attachedFilter);
	        if (_currentReportViewModel != null)
	        {
	            _currentInput = null;
	            _currentReportViewModel.PropertyChanged -= subreportPropertyChanged;
	        }
            // ToList takes a snapshot, and every cached view model is disposed together with its
            // data stamp.
            foreach (var cached in _cachedReports.ToList())
            {
                cached.Value.Dispose();
                if (_modelDataStamps.ContainsKey(cached.Value))
                {
                    _modelDataStamps.Remove(cached.Value);
                }
            }
	        base.Dispose(disposing);
	    }

	    private void CurrentReport_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
	        if (e.PropertyName == "CurrentReport" && _attachedFilter != null)
	        {
	            // Skips the switch when the shown report already wraps the newly selected item, so
	            // repeated notifications do not reload it.
	            if (CurrentReportViewModel == null || (CurrentReportViewModel != null && CurrentReportViewModel.BackendInstance != _attachedFilter.CurrentReport))
	            {
	                SetReport(_attachedFilter.CurrentReport);
	            }
	        }
	    }	   
	    
        private void SetReport(IRSProxyItem reportView)
        {
            GridReportViewModel report = null;
            // Only items of type RSReportView are shown; any other selection leaves the current
            // report in place.
            if (reportView != null && reportView.EntityTypeID == RSEntityTypes.RSReportView)
            {
                // Creation and cache updates run through the dispatcher, since the resulting view
                // model is bound to the UI.
                dispatcherHelper.Invoke(() =>
                {
                    if (_cachedReports.ContainsKey(reportView))
                    {
                        // Cache hit: refreshing ViewedTimestamp marks the report as most recently
                        // used, and reopening it raises its opened event instead of rebuilding it.
                        var cached = _cachedReports[reportView];
                        cached.ViewedTimestamp = DateTime.Now;
                        CurrentReportViewModel = cached;
                        cached.SendReportOpenedEvent();
                    }
                    else
                    {
                        // A cache miss builds the report without its own toolbar. It is seeded
                        // with any persisted collection settings and with this canvas's
                        // Parameters.
                        report = container.Resolve<GridReportViewModel>(new ParameterOverride("reportViewItem", reportView),
                                                                                    new ParameterOverride("useToolBar", false),
                                                                                    new ParameterOverride("overrideInitialSettingsString", FetchCollectionSettings(reportView)),
                                                                                    new ParameterOverride("parameters", Parameters));
                        // Starting at Guid.Empty makes the CurrentReportViewModel setter push
                        // LastSource into the new report once any data has arrived.
                        _modelDataStamps.Add(report, Guid.Empty);
                        // The count is checked before the new report is added. With a limit of 5,
                        // nothing is evicted until six are cached, so at most six remain after the
                        // add.
                        if (_cachedReports.Count() > _maxCachedCollections)
                        {
                            // Evicts the entry with the oldest ViewedTimestamp, disposes its view
                            // model and drops its stamp.
                            var oldestId = _cachedReports.OrderBy((x) => x.Value.ViewedTimestamp).FirstOrDefault();
                            oldestId.Value.Dispose();
                            _cachedReports.Remove(oldestId.Key);
                            if (_modelDataStamps.ContainsKey(oldestId.Value))
                            {
                                _modelDataStamps.Remove(oldestId.Value);
                            }
                        }
                        report.ViewedTimestamp = DateTime.Now;
                        report.ShowBusyIndicatior = false;
                        _cachedReports.Add(reportView, report);
                        CurrentReportViewModel = report;
                    }
                });
            }
        }

	    #endregion
        #endregion
	    
	    #region Public Filter properties

	    [FilterSetting(true)]
        public string AttachedFilterSignature
        {
            get
            {
                return _attachedFilterSignature;
            }
            set
            {
                if (value != _attachedFilterSignature)
                {
                    _attachedFilterSignature = value;
                    NotifyPropertyChangedGUI(() => AttachedFilterSignature);
                }
            }
        }

        public GridReportViewModel CurrentReportViewModel
        {
            get
            {
                return _currentReportViewModel;
            }
            set
            {
                // Swaps the PropertyChanged subscription so busy, dirty and printable changes are
                // relayed only from the shown report.
                if (value != _currentReportViewModel)
                {
                    if (_currentReportViewModel != null)
                    {
                        _currentReportViewModel.PropertyChanged -= subreportPropertyChanged;
                    }

                    _currentReportViewModel = value;

                    if (_currentReportViewModel != null)
                    {
                        _currentReportViewModel.PropertyChanged += subreportPropertyChanged;
                        // The data entry point of the child report is its first
                        // ExternalSourceViewModel, or otherwise its first
                        // IntervalTimeDataSourceFilterViewModel. If neither exists, _currentInput
                        // becomes null and Source returns null.
                        _currentInput = _currentReportViewModel.Filters.FirstOrDefault((x) => x is ExternalSourceViewModel);
                        if (_currentInput == null)
                        {
                            _currentInput = _currentReportViewModel.Filters.FirstOrDefault((x) => x is IntervalTimeDataSourceFilterViewModel);
                        }
                        Guid dataStamp;
                        if (_currentInput != null)
                        {
                            dataStamp = Guid.Empty;
                            _modelDataStamps.TryGetValue(_currentReportViewModel, out dataStamp);
                            // Example: data arrived (stamp B) while report X was not shown (stamp
                            // A). Switching to X finds A != B, gives X LastSource and stamps it B,
                            // so a later switch back skips the push.
                            if (dataStamp != currentDataStamp)
                            {
                                _currentInput.Source = LastSource;
                                _modelDataStamps[_currentReportViewModel] = currentDataStamp;
                            }
                        }
                    }

                    NotifyPropertyChangedGUI(() => CurrentReportViewModel);
                    // PrintableObjects depends on which report is shown, so it is re-announced
                    // along with the report.
                    NotifyPropertyChangedGUI(() => PrintableObjects);
                }
            }
        }

	    public override IEnumerable<ReportDataItem> FilteredSource
	    {
	        get
	        {
	            // No filtering of its own: the canvas exposes whatever its child's input filter
	            // holds.
	            return Source;
	        }
	    }
        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                if (_currentInput != null)
                {
                    return _currentInput.Source;
                }
                return null;
            }
            set
            {
                // A new stamp is taken on every assignment, even while loading. This marks every
                // cached report as stale for the next time it is shown.
                currentDataStamp = Guid.NewGuid();
                if (!IsLoading)
                {
                    // While loading, the data is not forwarded; it waits in LastSource until
                    // ApplyFilter or a report switch delivers it.
                    base.Source = value;
                    if (_currentReportViewModel != null)
                    {
                        _modelDataStamps[_currentReportViewModel] = currentDataStamp;
                        if (_currentInput != null)
                        {
                            _currentInput.Source = value;
                        }
                    }
                }
                LastSource = value;
            }
        }

        internal override bool HasPendingNestedReports
        {
            get
            {
				// Report collections were not able to render reports if loaded for rendering outside of the sceenario loaded
                if (!_onReportLoadedForRender)
                {
                    // Before OnReportLoaded runs, the canvas never reports pending nested reports.
                    return false;
                }
                if (ChildReportViewModels.Any())
                {
                    return false;
                }
                // Nested reports are pending only while no child view model exists yet but the
                // attached tree has a report selected.
                return _attachedFilter != null && _attachedFilter.CurrentReport != null; 
            }
        }

        internal override void OnReportLoaded()
        {
            // Set before calling the base so that HasPendingNestedReports can already answer true
            // during the base handling.
            _onReportLoadedForRender = true;
            base.OnReportLoaded();
        }


        protected override void ApplyFilter()
	    {
	        if (AttachedFilter == null)
	        {
	            // The attached tree is found from the data itself, and only when LastSource is an
	            // actual List<ReportDataItem>.
	            var firstData = LastSource as List<ReportDataItem>;
	            if (firstData != null)
	            {
                    // Takes the first applied filter of the first data item that is a
                    // ReportCollectionTreeViewModel whose Signature equals
                    // AttachedFilterSignature. Setting AttachedFilter also hooks its events and
                    // shows its current report.
                    AttachedFilter = firstData.FirstOrDefault()?.AppliedFilters.FirstOrDefault((x) => x is ReportCollectionTreeViewModel && x.Signature == _attachedFilterSignature);
	            }
	        }
	        if (_currentInput != null)
	        {
	            // Replays the last data into the shown report's input, which covers data that
	            // arrived while loading.
	            _currentInput.Source = LastSource;
	        }
	    }

	    
        public override List<FilterViewModelBase> GetChildren()
        {
            // The only child is the current input filter, so the list holds zero or one entry.
            var children = new List<FilterViewModelBase>();
            if (_currentInput != null)
            {
                children.Add(_currentInput);
            }

            return children;
        }
        #endregion

        #region Public FilterBase properties
        public override string Name
        {
            get
            {
                return "Report Collection Canvas";
            }
        }

        public bool IsDirty
        {
            get
            {
                // Persisted per-report settings also count as dirty. The setter only forwards to
                // the base flag, so clearing it does not clear deviantSettings.
                return base.IsDirty || deviantSettings.Count > 0;
            }
            set
            {
                base.IsDirty = value;
            }
        }

        [FilterSetting]
        public string ReportCollectionSettings
        {
            get
            {
                var returnString = "<ReportCollectionSettings>";
                // In design-time mode the result is just an empty ReportCollectionSettings root.
                if (Context == null || !Context.DesignTimeMode)
                {
                    var controlledReports = new List<Guid>();

                    foreach (var cachedReport in _cachedReports.Keys)
                    {
                        // controlledReports makes sure each report ID is written once, even if
                        // several proxy items share that ID.
                        if (!controlledReports.Contains(cachedReport.ID))
                        {
                            var rep = _cachedReports[cachedReport];
                            // Only dirty reports are re-serialized. Clean ones keep whatever entry
                            // deviantSettings already has, from loading or an earlier read.
                            if (rep.IsDirty)
                            {
                                if (deviantSettings.ContainsKey(cachedReport.ID))
                                {
                                    deviantSettings.Remove(cachedReport.ID);
                                }

                                var collSetting = "<Collection Guid=\"" + cachedReport.ID + "\">";
                                // Each dirty filter with a backend adds a FilterSetting element
                                // with its backend ID and settings string, giving for example
                                // Collection > FilterSetting > settings.
                                rep.Filters.Where((x) => x.IsDirty && x.HasBackend).ToList().ForEach((x) =>
                                {
                                    collSetting += "<FilterSetting Guid=\"" + x.BackendInstance.ID.ToString() + "\">";
                                    collSetting += x.GetSettingsString();
                                    collSetting += "</FilterSetting>";
                                });
                                collSetting += "</Collection>";
                                // The getter updates deviantSettings itself, so reading the
                                // property also records the current child settings.
                                deviantSettings[cachedReport.ID] = collSetting;
                                controlledReports.Add(cachedReport.ID);
                            }
                        }
                    }

                    foreach (var set in deviantSettings.Keys)
                    {
                        returnString += deviantSettings[set];
                    }
                }
                returnString += "</ReportCollectionSettings>";
                // The result is parsed and reformatted as XML, so a settings string that is not
                // well-formed XML makes this getter throw.
                return XElement.Parse(returnString).ToString();

            }
            set
            {
                // Only a changed string is parsed again.
                if (string.Compare(_reportCollectionSettings, value) != 0)
                {
                    _reportCollectionSettings = value;
                    CacheCollectionSettings();
                }
            }
        }

        private string FetchCollectionSettings(IRSProxyItem reportView)
        {
            // Check to see if there is a ReportCollection (set) available for the incoming reportView
            var collectionSetting = "";
            // Settings stored for the report view's own ID come first. Otherwise the first of its
            // ReportCollections with stored settings is used, and an empty string means no
            // override.
            if (reportView != null && collectionSettingsToLoad.ContainsKey(reportView.ID))
            {
                collectionSetting = collectionSettingsToLoad[reportView.ID];
            }
            else if (reportView != null)
            {
                // ReportCollections is read through dynamic binding, so it is resolved on the
                // proxy item only at run time.
                foreach (var reportCollectionSetting in ((dynamic)reportView).ReportCollections)
                {
                    if (collectionSettingsToLoad.ContainsKey(reportCollectionSetting.ID))
                    {
                        collectionSetting = collectionSettingsToLoad[reportCollectionSetting.ID];
                        break;
                    }
                }
            }
            return collectionSetting;
        }

        private void CacheCollectionSettings()
        {
            if (!string.IsNullOrEmpty(_reportCollectionSettings))
            {
                var _root = XElement.Parse(_reportCollectionSettings);
                foreach (var element in _root.Elements("Collection"))
                {
                    Guid guid;
                    // Each Collection element is expected to have a Guid attribute; elements whose
                    // value does not parse as a Guid are skipped.
                    if (Guid.TryParse(element.Attribute("Guid").Value, out guid))
                    {
                        // Existing entries are kept, so a second settings string cannot overwrite
                        // a Guid already loaded or already serialized.
                        if (!collectionSettingsToLoad.ContainsKey(guid))
                        {
                            collectionSettingsToLoad.Add(guid, element.ToString());
                        }

                        if (!deviantSettings.ContainsKey(guid))
                        {
                            deviantSettings.Add(guid, element.ToString());
                        }
                    }
                }
            }
        }
        private void subreportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handles busyness
            if (e.PropertyName == "IsBusy")
            {
                // The canvas is busy exactly when its shown report is busy.
                IsBusy = _currentReportViewModel != null && _currentReportViewModel.IsBusy ? true : false;
                NotifyPropertyChangedGUI(() => IsBusy);
                NotifyPropertyChangedGUI(() => BusyIndicatorActive);
            }
            else if (e.PropertyName == "IsDirty")
            {
                if (_currentReportViewModel != null)
                {
                    // Piggybacking the dirty flag
                    if (_currentReportViewModel.IsDirty)
                    {
                        IsDirty = _currentReportViewModel.IsDirty;
                    }

                    // Raising the settings change through the dispatcher makes listeners re-read
                    // ReportCollectionSettings, which re-serializes the dirty child.
                    dispatcherHelper.Invoke(() =>
                    {
                        NotifyPropertyChanged(() => ReportCollectionSettings);   
                        NotifyPropertyChanged(() => IsDirty);             
                    });
                }
            }
            else if (e.PropertyName == "PrintableObjects")
            {
                NotifyPropertyChangedGUI(() => PrintableObjects);
            }
        }
        public List<PrintObject> PrintableObjects
        {
            get
            {
                // A new list is built on every read: the shown report's printable objects, or an
                // empty list when no report is shown.
                var objects = new List<PrintObject>();
                if (_currentReportViewModel != null)
                {
                    objects.AddRange(_currentReportViewModel.PrintableObjects);
                }
                return objects;
            }
        }
        #endregion
    }
}
