/*
 * Lets a report user pick metrics whose data logs are passed on as the filter's result. Setting
 * Source rebuilds the list of selectable metrics from the logs the log service returns for the
 * source's time range. That list is narrowed by pre-filter tags and by dimensions selected in
 * earlier dimension filters, and a saved colon-separated selection is then reapplied once.
 * AvailableMetrics feeds two derived views, unselected items matching the search text and selected
 * items, and both are resynced in place and sorted by caption whenever they are read. Selection
 * commands toggle IsSelected, raise notifications and run the filter, whose ApplyFilter fetches
 * values for each selected log and trims them to the merged source intervals.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters;
using Library.DataProxy.Model;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// Main filter viewmodel
    /// </summary>
    public class MetricSelectionFilterViewModel : FilterViewModelBase
    {
        #region Inner class

        /// <summary>
        /// Comparer for list item contains
        /// </summary>
        private class Comparer : IEqualityComparer<SelectableListItem<LogDisplayItem>>
        {
            /// <summary>
            /// Two items are equal when their metrics share a MetricID. This lets the Intersect and
            /// Except calls in UpdateAvailableMetrics match a freshly built item with the existing
            /// item for the same metric, even though they are different instances.
            /// </summary>
            public bool Equals(SelectableListItem<LogDisplayItem> x, SelectableListItem<LogDisplayItem> y)
            {
                return x.Item.MetricID == y.Item.MetricID;
            }

            /// <summary>
            /// Hashes only MetricID, consistent with Equals, so items for the same metric land in
            /// the same hash bucket.
            /// </summary>
            public int GetHashCode(SelectableListItem<LogDisplayItem> obj)
            {
                return obj.Item.MetricID.GetHashCode();
            }
        }

        /// <summary>
        /// Logdisplay helper class
        /// </summary>
        public class LogDisplayItem
        {
            /// <summary>
            /// Gets or sets the metricid value
            /// </summary>
            public Guid MetricID
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the metric value
            /// </summary>
            public dynamic Metric
            {
                // Holds the metric definition from the model. Because it is dynamic, members such
                // as Caption and ID are bound at run time, and a missing member fails only when it
                // is read.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the results value
            /// </summary>
            public List<ALNEVIO.RSProduction.Framework.Collections.DataLogResult> Results
            {
                get
                {
                    return this._results;
                }
                set
                {
                    this._results = value;
                }
            }
            /// <summary>
            /// Starts as an empty list so UpdateAvailableMetrics can add logs to a newly created
            /// item at once. A rebuild may later replace it with the list of a newer item for the
            /// same metric.
            /// </summary>
            private List<ALNEVIO.RSProduction.Framework.Collections.DataLogResult> _results = new List<ALNEVIO.RSProduction.Framework.Collections.DataLogResult>();
        }
        #endregion



        /// <summary>
        /// Bound to SelectionChangedAction in the constructor; its parameter is the list item whose
        /// selection is toggled.
        /// </summary>
        [SLPropertyGrid.Browsable(false)]
        public RelayCommand<object> SelectionChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Flipping IsSelected moves the item between FilteredAvailableMetrics and SelectedMetrics
        /// on their next read. The notifications make the view read them again, and ExecuteFilter
        /// reruns the filter with the new selection. The argument is dynamic, so any object with a
        /// boolean IsSelected is accepted.
        /// </summary>
        public void SelectionChangedAction(dynamic item)
        {
            item.IsSelected = !item.IsSelected;

            NotifyPropertyChanged(() => FilteredAvailableMetrics);
            NotifyPropertyChanged(() => SelectedMetrics);
            NotifyPropertyChangedGUI(() => FilteredObjectsSetting);
            this.ExecuteFilter();
        }

        /// <summary>
        /// Master list of every selectable metric. Selection state lives on these items, and
        /// UpdateAvailableMetrics replaces this instance as a whole.
        /// </summary>
        private ObservableCollection<SelectableListItem<LogDisplayItem>> _availableMetrics = new ObservableCollection<SelectableListItem<LogDisplayItem>>();
        private Library.DataProxy.Model.ITimeSeriesService _logDataService;
        private ALNEVIO.RSProduction.Framework.Data.Model.IReportModel _reportModel;
        /// <summary>
        /// Starts empty, which makes the Contains test in FilteredAvailableMetrics match every
        /// caption.
        /// </summary>
        private string _searchString = "";
        /// <summary>
        /// These two collections are kept as the same instances by UpdateObservableCollection, so
        /// bound lists receive incremental changes. They are replaced only when empty and being
        /// filled for the first time.
        /// </summary>
        private ObservableCollection<SelectableListItem<LogDisplayItem>> _filteredAvailableMetrics = new ObservableCollection<SelectableListItem<LogDisplayItem>>();
        private ObservableCollection<SelectableListItem<LogDisplayItem>> _selectedMetrics = new ObservableCollection<SelectableListItem<LogDisplayItem>>();
        /// <summary>
        /// Pending delay thread started by StartUpdateThread; replaced on every search change.
        /// </summary>
        private Thread _updateSearchThread;
        /// <summary>
        /// Cleared by the first ParseSettings that applies a saved selection, so a saved selection
        /// is applied only once.
        /// </summary>
        private bool _firstParse = true;
        /// <summary>
        /// Raw saved selection as written through FilteredObjectsSetting; read only by
        /// EnsureSettings and ParseSettings.
        /// </summary>
        private string _filteredObjectsSetting;
        private bool _horizontal;
        private string _preFilterTags;
        private bool _useRemoteDataService;

        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="dispatcherHelper"></param>
        /// <param name="item"></param>
        /// <param name="context"></param>
        public MetricSelectionFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            this._reportModel = container.Resolve<IReportModel>();
            SelectionChanged = new RelayCommand<object>(SelectionChangedAction);
            ClearSelection = new RelayCommand(ClearSelectionAction);
            SelectAll = new RelayCommand(SelectAllAction);
            // The log service defaults to IRSLogService; UseRemoteDataService can swap it later.
            if (this._logDataService == null)
            {
                this._logDataService = container.Resolve<IRSLogService>();
            }
            if (this.HasBackend)
            {
                // A new backend instance gets a default size of 400 by 400; other instances are
                // left untouched.
                if (this.BackendInstance.IsNew)
                {
                    this.Width = 400;
                    this.Height = 400;
                }
            }
        }

        /// <summary>
        /// Gets or sets the searchstring value
        /// </summary>
        public string SearchString
        {
            get
            {
                return this._searchString;
            }
            set
            {
                // Only a real change triggers a refresh, so assigning the same text starts no new
                // thread.
                if (this._searchString != value)
                {
                    this._searchString = value;
                    UpdateFilteredMetrics();
                }
            }
        }

        /// <summary>
        /// Resets the internal filter cache
        /// </summary>
        private void UpdateFilteredMetrics()
        {
            // A still-running earlier thread is aborted before a new one starts. Rapid typing
            // therefore keeps restarting the 200 ms wait, and only the last change within that
            // window raises the notification.
            if (this._updateSearchThread != null && _updateSearchThread.IsAlive)
            {
                this._updateSearchThread.Abort();
            }
            this.StartUpdateThread();
        }

        /// <summary>
        /// Starts the search thread that will filter all the logs on the filter criteria
        /// </summary>
        private void StartUpdateThread()
        {
            // After the 200 ms wait the notification is raised through the dispatcher, so it
            // happens on the UI thread. The getter that the view then calls rebuilds the filtered
            // list.
            this._updateSearchThread = new Thread(() =>
            {
                Thread.Sleep(200);
                dispatcherHelper.Invoke(() =>
                {
                    this.NotifyPropertyChanged(() => FilteredAvailableMetrics);
                });
            });
            this._updateSearchThread.Start();
        }

        /// <summary>
        /// Updates the target collection with the source collection without recreating the target collection
        /// </summary>
        /// <param name="observableCollection"></param>
        /// <param name="list"></param>
        private void UpdateObservableCollection(ref ObservableCollection<SelectableListItem<LogDisplayItem>> observableCollection, List<SelectableListItem<LogDisplayItem>> list)
        {
            // Membership on both sides is decided by the default equality of SelectableListItem.
            // The target is passed by ref because, when it is empty and items arrive, a fresh
            // sorted collection replaces it and the caller's field must point at the new one.
            List<SelectableListItem<LogDisplayItem>> itemsToRemove = observableCollection.Except(list).ToList();
            // New items are sorted by caption, so inserting them one by one keeps the target in
            // caption order.
            List<SelectableListItem<LogDisplayItem>> itemsToAdd = list.Except(observableCollection).OrderBy(x => x.Caption).ToList();

            if (observableCollection.Count == 0 && itemsToAdd.Count > 0)
            {
                observableCollection = new ObservableCollection<SelectableListItem<LogDisplayItem>>(list.OrderBy(x => x.Caption));
            }
            else
            {
                foreach (var item in itemsToAdd)
                {
                    int index = 0;
                    bool inserted = false;
                    foreach (var existingItem in observableCollection)
                    {
                        // Inserts before the first existing caption that sorts after the new one.
                        // Example: existing [Alpha, Gamma] and new Beta. Alpha does not sort after
                        // Beta, so index becomes 1; Gamma does, so Beta goes in at index 1, giving
                        // [Alpha, Beta, Gamma].
                        if (existingItem.Caption.CompareTo(item.Caption) > 0)
                        {
                            observableCollection.Insert(index, item);
                            inserted = true;
                            break;
                        }
                        index++;
                    }

                    // A caption sorting after all others is appended at the end.
                    if (!inserted)
                    {
                        observableCollection.Add(item);
                    }
                }
            }
            // The items to remove were computed from the original contents, so removing them here
            // after insertion leaves newly inserted items in place.
            foreach (var remove in itemsToRemove)
            {
                observableCollection.Remove(remove);
            }
        }

        /// <summary>
        /// Gets the filteredavailablemetrics value
        /// </summary>
        public ObservableCollection<SelectableListItem<LogDisplayItem>> FilteredAvailableMetrics
        {
            get
            {
                // Recomputed on every read. It keeps items that have a metric, are not selected
                // and whose caption contains the search text, ignoring case through ToLower on
                // both sides. Example: search "temp" matches caption "Room Temperature".
                var filteredItems = (from x in this.AvailableMetrics where x.Item != null && x.IsSelected == false && x.Item.Metric != null && x.Item.Metric.Caption.ToLower().Contains(_searchString.ToLower()) select x).ToList();
                this.UpdateObservableCollection(ref _filteredAvailableMetrics, filteredItems);
                return this._filteredAvailableMetrics;
            }
        }

        /// <summary>
        /// The inverse of the base class's allowExecution flag. Unpausing calls ExecuteFilter at
        /// once; pausing calls nothing.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return !this.allowExecution;
            }
            set
            {
                this.allowExecution = !value;
                if (this.allowExecution)
                {
                    this.ExecuteFilter();
                }
            }
        }

        /// <summary>
        /// Gets the selectedmetrics value
        /// </summary>
        public ObservableCollection<SelectableListItem<LogDisplayItem>> SelectedMetrics
        {
            get
            {
                // Recomputed on every read from the IsSelected flags on AvailableMetrics, then
                // synced into the same collection instance.
                var selectedItems = (from x in this.AvailableMetrics where x.IsSelected == true select x).ToList();
                this.UpdateObservableCollection(ref _selectedMetrics, selectedItems);

                return this._selectedMetrics;
            }
        }

        /// <summary>
        /// Gets or sets the availablemetrics value
        /// </summary>
        public ObservableCollection<SelectableListItem<LogDisplayItem>> AvailableMetrics
        {
            get
            {
                return this._availableMetrics;
            }
            set
            {
                this._availableMetrics = value;
            }
        }

        /// <summary>
        /// Gets or sets the clearselection value
        /// </summary>
        public RelayCommand ClearSelection
        {
            get; set;
        }

        /// <summary>
        /// Clears the selection
        /// </summary>
        private void ClearSelectionAction()
        {
            // Setting IsSelected does not change the collection being enumerated, because
            // SelectedMetrics is only resynced when read again, so the loop runs to the end.
            foreach (SelectableListItem<LogDisplayItem> item in SelectedMetrics)
            {
                item.IsSelected = false;
            }

            this.NotifyPropertyChanged(() => FilteredAvailableMetrics);
            this.NotifyPropertyChanged(() => SelectedMetrics);
            this.NotifyPropertyChangedGUI(() => FilteredObjectsSetting);
            ExecuteFilter();
        }

        /// <summary>
        /// Gets or sets the selectall value
        /// </summary>
        public RelayCommand SelectAll
        {
            get; set;
        }

        /// <summary>
        /// Selects all available metrics
        /// </summary>
        private void SelectAllAction()
        {
            // Only items visible under the current search are selected. The search text is then
            // cleared through the field rather than the setter, so no delay thread starts; the
            // notifications below refresh the view at once.
            foreach (SelectableListItem<LogDisplayItem> item in FilteredAvailableMetrics)
            {
                item.IsSelected = true;
            }
            this._searchString = "";
            this.NotifyPropertyChanged(() => SearchString);
            this.NotifyPropertyChanged(() => FilteredAvailableMetrics);
            this.NotifyPropertyChanged(() => SelectedMetrics);
            this.NotifyPropertyChangedGUI(() => FilteredObjectsSetting);
            ExecuteFilter();
        }

        #region FilterViewModelBase Members
        public override IEnumerable<ReportDataItem> Source
        {
            get
            {
                return source;
            }
            set
            {
                // Order matters: the metric list must be rebuilt before EnsureSettings, which
                // applies a saved selection only when the list has items.
                source = value;
                this.UpdateAvailableMetrics();
                this.EnsureSettings();
            }
        }


        private void EnsureSettings()
        {
            // Does nothing until metrics are loaded and a saved selection exists, so Source and
            // ApplyFilter can both call it.
            if (this.AvailableMetrics != null && this.AvailableMetrics.Count > 0 && !string.IsNullOrEmpty(_filteredObjectsSetting))
            {
                this.ParseSettings();
            }
        }


        private void ParseSettings()
        {
            // Runs once per instance. The setting is a colon-separated list of metric ID strings,
            // and empty segments are dropped. Each available metric whose ID string appears in it
            // is selected, unmatched IDs are ignored and existing selections are kept. Example:
            // "A:B" selects the metrics with IDs A and B.
            if (!string.IsNullOrEmpty(_filteredObjectsSetting) && _firstParse)
            {
                _firstParse = false;
                var ids = this._filteredObjectsSetting.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (var availableMetric in this._availableMetrics)
                {
                    if (ids.Contains(availableMetric.Item.Metric.ID.ToString()))
                    {
                        availableMetric.IsSelected = true;
                    }
                }
                // Notifications go through the dispatcher so they are raised on the UI thread.
                dispatcherHelper.Invoke(() =>
                {
                    this.NotifyPropertyChanged(() => SelectedMetrics);
                    this.NotifyPropertyChanged(() => FilteredAvailableMetrics);
                });
            }
        }


        /// <summary>
        /// Gets or sets a boolean that sets the control direction
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        public bool Horizontal
        {
            get
            {
                return this._horizontal;
            }
            set
            {
                // Notifies only on an actual change.
                if (this._horizontal != value)
                {
                    this._horizontal = value;
                    this.NotifyPropertyChanged(() => Horizontal);
                }
            }
        }



        /// <summary>
        /// Gets or sets a boolean that sets the datasource to the remote datalog store
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        public bool UseRemoteDataService
        {
            get
            {
                return this._useRemoteDataService;
            }
            set
            {
                // Switching the flag resolves the other service from the container. The metric
                // list already loaded is not rebuilt here, so the new service is first used by the
                // next Source assignment or filter run.
                if (this._useRemoteDataService != value)
                {
                    this._useRemoteDataService = value;
                    if (value)
                    {
                        this._logDataService = container.Resolve<ITimeSeriesService>();
                    }
                    else
                    {
                        this._logDataService = container.Resolve<IRSLogService>();
                    }
                    this.NotifyPropertyChanged(() => UseRemoteDataService);
                }
            }
        }


        /// <summary>
        /// Gets the prefilter tags
        /// </summary>
        private string[] GetPreFiterTags()
        {
            // Tags are split on commas without trimming, so "a, b" yields "a" and " b". Null or
            // empty text yields an empty array, which FilterDataLogs treats as no restriction.
            if (!string.IsNullOrEmpty(this._preFilterTags))
            {
                try
                {
                    return this._preFilterTags.Split(',');
                }
                catch (Exception)
                { }
            }
            return new string[] { };
        }


        /// <summary>
        /// Gets or sets the prefilterstring value
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        public string PreFilterTags
        {
            get
            {
                return this._preFilterTags;
            }
            set
            {
                // Only stored here; it shapes the metric list on the next UpdateAvailableMetrics,
                // which runs when Source is set.
                this._preFilterTags = value;
            }
        }


        /// <summary>
        /// Gets or sets the filteredobjectssetting value
        /// </summary>
        [ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterSetting]
        public string FilteredObjectsSetting
        {
            get
            {
                // Built from the live selection, not the stored value. It returns null while no
                // metrics are loaded, an empty string when none are selected, and otherwise IDs
                // joined by colons, the format ParseSettings reads back.
                string ids = null;
                if (this.AvailableMetrics != null && this.AvailableMetrics.Count > 0)
                {
                    ids = string.Join(":", this.AvailableMetrics.Where(x => x.IsSelected).Select(x => x.Item.Metric.ID.ToString()));
                }
                return ids;
            }
            set
            {
                // Kept for ParseSettings; once the first parse has run, further assignments no
                // longer change the selection.
                this._filteredObjectsSetting = value;
            }
        }

        /// <summary>
        /// Filters a collection of datalogresults
        /// </summary>
        /// <param name="logs"></param>
        /// <param name="dimensions"></param>
        /// <returns></returns>
        private IEnumerable<DataLogResult> FilterDataLogs(IEnumerable<DataLogResult> logs, IEnumerable<string> dimensions)
        {
            // A log is kept when its dimensions contain any one of the given dimensions. A log
            // matching several dimensions is added once per match, and Distinct collapses those
            // repeats. Example: dimensions [a, b] and a log carrying both yields that log once.
            List<ALNEVIO.RSProduction.Framework.Collections.DataLogResult> flogs = new List<ALNEVIO.RSProduction.Framework.Collections.DataLogResult>();
            // An empty dimension list returns the input sequence unchanged.
            if (dimensions.Count() > 0)
            {
                foreach (var dim in dimensions)
                {
                    flogs.AddRange(logs.Where(x => x.Dimensions.Contains<string>(dim)));
                }
            }
            else
            {
                return logs;
            }
            return flogs.Distinct();
        }

        /// <summary>
        /// Gets the dimensions that has been used to previously filter the source
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetPreviousAppliedFilterDimension()
        {
            // Collects the IDs of entities selected in every DimensionFilterViewModel applied to
            // the first source item, so only logs compatible with earlier dimension filters are
            // offered. Needs a non-empty source: ApplyFilter checks this, and in
            // UpdateAvailableMetrics the exception is caught.
            return source.FirstOrDefault().AppliedFilters.OfType<DimensionFilterViewModel>().SelectMany(f => f.AvailableEntities.Where(e => e.IsSelected).Select(x => x.Item.ID.ToString())).Distinct();

        }


        /// <summary>
        /// Updates the available metrics that has been used in the source property
        /// </summary>
        private void UpdateAvailableMetrics()
        {
            if (source != null)
            {
                try
                {
                    // Loads every metric definition. Their IDs are added to the dimension IDs
                    // requested below and matched against each returned log's dimensions.
                    var allMetrics = FilterViewModelBase.model.GetItems(DataRepositoryShared.RSEntityTypes.RSMetricDefinition, true);
                    // Starts as a copy of the current list and is edited into the new one, so
                    // existing item instances, and with them their IsSelected state, survive a
                    // rebuild.
                    var itemsToRemove = new ObservableCollection<SelectableListItem<LogDisplayItem>>(this._availableMetrics);
                    var intervals = this.source.SelectMany(ri => ri.DimensionIntervals);
                    var totalDimensionsInIntervals = intervals.SelectMany(p => p.ConnectedDimensions.Values.SelectMany(x => x)).Select(x => x).Union
                        (allMetrics.Select(x => x.ID)).ToList().Distinct().ToList();

                    // The requested range runs from the earliest interval start to the latest
                    // interval end across all source items. With no intervals, Min throws and the
                    // catch below leaves the metric list unchanged.
                    DateTime minDate = intervals.Select(x => x.StartTime).Min();
                    DateTime maxDate = intervals.Select(x => x.EndTime).Max();

                    IEnumerable<DataLogResult> allLogs = this._logDataService.GetEmptyDataLogResults(minDate, maxDate, totalDimensionsInIntervals.Select(x => x.ToString()).ToArray());

                    IEnumerable<DataLogResult> filteredLogs = null;
                    // Pre-filter tags are applied first and previously applied dimensions second.
                    // Each step keeps logs matching any of its values, so a log must pass both.
                    filteredLogs = this.FilterDataLogs(allLogs, this.GetPreFiterTags());
                    filteredLogs = this.FilterDataLogs(filteredLogs, this.GetPreviousAppliedFilterDimension());

                    ObservableCollection<SelectableListItem<LogDisplayItem>> availableLogs = new ObservableCollection<SelectableListItem<LogDisplayItem>>();
                    foreach (var log in filteredLogs)
                    {
                        // Each log goes to the first metric definition whose ID appears in its
                        // dimensions. Logs without any metric dimension are dropped, and logs
                        // sharing a metric are gathered under one item.
                        IRSProxyItem currentMetric = allMetrics.FirstOrDefault(x => log.Dimensions.Contains(x.ID.ToString()));
                        if (currentMetric != null)
                        {
                            SelectableListItem<LogDisplayItem> item = availableLogs.FirstOrDefault(x => x.Item.MetricID == currentMetric.ID);
                            if (item == null)
                            {
                                item = new SelectableListItem<LogDisplayItem>()
                                {
                                    Caption = currentMetric.Caption,
                                };
                                item.Item = new LogDisplayItem()
                                {
                                    Metric = currentMetric,
                                    MetricID = currentMetric.ID
                                };
                                availableLogs.Add(item);
                            }
                            item.Item.Results.Add(log);
                        }
                    }

                    Comparer comparer = new Comparer();

                    List<SelectableListItem<LogDisplayItem>> commonMetrics = null;
                    List<SelectableListItem<LogDisplayItem>> uniqueResults = null;
                    // Intersect returns the existing items that have a new counterpart, keeping
                    // the old instances; uniqueResults holds metrics seen for the first time.
                    commonMetrics = itemsToRemove.Intersect(availableLogs, comparer).ToList();
                    uniqueResults = availableLogs.Except(commonMetrics, comparer).ToList();
                    // Metrics that no longer appear are removed, new ones are appended and kept
                    // ones take the fresh Results of their counterpart. Selection therefore
                    // persists while the log data follows the new source.
                    foreach (var ri in itemsToRemove.Select(d => d).Except(commonMetrics, comparer).ToList())
                    {
                        var existingListItem = itemsToRemove.FirstOrDefault(d => d.Item.MetricID == ri.Item.MetricID);
                        itemsToRemove.Remove(existingListItem);
                    }
                    foreach (var d in uniqueResults)
                    {
                        itemsToRemove.Add(d);
                    }
                    foreach (var ri in commonMetrics)
                    {
                        var newMetric = availableLogs.FirstOrDefault(x => x.Item.MetricID == ri.Item.MetricID);
                        if (newMetric != null)
                        {
                            ri.Item.Results = newMetric.Item.Results;
                        }
                    }

                    // The rebuilt list replaces the field instance. The filtered and selected
                    // views resync from it when the notified view reads them.
                    this._availableMetrics = itemsToRemove;

                    this.NotifyPropertyChangedGUI(() => AvailableMetrics);
                    this.NotifyPropertyChangedGUI(() => FilteredAvailableMetrics);
                    this.NotifyPropertyChangedGUI(() => SelectedMetrics);
                }
                catch (Exception) { }
            }
            else
            {
                // With no source, the current metric list is left as it is.
                GetAllMetrics();
            }
        }

        private void GetAllMetrics()
        {
            var allMetrics = FilterViewModelBase.model;
        }

        /// <summary>
        /// Name of the filter
        /// </summary>
        public override string Name
        {
            get
            {
                // Localized caption looked up in the language strings by key.
                return env.GetLanguageString("REPORT_FILTER_METRIC_FILTER_NAME", true);
            }
        }

        protected override void ApplyFilter()
        {
            // Applies a pending saved selection first, so a filter run before any user interaction
            // already honours it.
            EnsureSettings();
            var result = new List<ReportDataItem>();
            if (Source != null && Source.FirstOrDefault() != null)
            {
                // Gathers the logs of every selected metric and narrows them again to the
                // dimensions chosen in earlier filters.
                IEnumerable<DataLogResult> currentLogs = this._availableMetrics.Where(x => x.IsSelected).Select(x => x.Item).ToList().SelectMany(x => x.Results);
                currentLogs = this.FilterDataLogs(currentLogs, this.GetPreviousAppliedFilterDimension());

                // With no matching logs, an empty result list is still assigned to FilteredSource;
                // with an empty source, FilteredSource is not touched.
                if (currentLogs.Count() > 0)
                {
                    var filteredSource = new ReportDataItem();
                    List<DataLogResult> trimmedLogs = new List<DataLogResult>();
                    // Source intervals are merged by the report model. Values are fetched once per
                    // log for the full span, then kept only inside the merged intervals.
                    IEnumerable<DimensionInterval> di = this._reportModel.MergeIntervals(this.source.SelectMany(x => x.DimensionIntervals));
                    DateTime minDate = di.Select(x => x.StartTime).Min();
                    DateTime maxDate = di.Select(x => x.EndTime).Max();
                    foreach (DataLogResult dataLogResult in currentLogs)
                    {

                        DataLogResult completeLogResult = this._logDataService.GetDataLogValues(minDate, maxDate, dataLogResult.Hash);

                        List<DataLogValue> timedValues = new List<DataLogValue>();

                        foreach (DimensionInterval interval in di)
                        {
                            // Each interval is half-open: a value at the start time is kept, one
                            // at the end time is not. Example: intervals 08:00-10:00 and
                            // 12:00-13:00 keep values at 08:00, 09:59 and 12:30 but drop 10:00 and
                            // 11:00.
                            timedValues.AddRange(completeLogResult.Values.Where(x => x.Time >= interval.StartTime && x.Time < interval.EndTime));
                        }
                        // The trimmed log takes its dimensions from the fetched result and its
                        // hash from the selected log.
                        DataLogResult trimmedLog = new DataLogResult(completeLogResult.Dimensions, dataLogResult.Hash, timedValues);
                        trimmedLogs.Add(trimmedLog);

                    }

                    // All trimmed logs are returned as the payload of a single report data item.
                    filteredSource.Payload = trimmedLogs;
                    result.Add(filteredSource);
                }

                FilteredSource = result;
            }
        }
        #endregion

    }
}
