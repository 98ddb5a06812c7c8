/*
 * Builds a report filter that regroups incoming report items, either by a chosen dimension type or
 * by one of a fixed set of time intervals. The choice is kept as a string of the form
 * "0:<dimension id>" or "1:<interval type>". The typed selection properties write that string, and
 * ParseSetting reads it back into the selected objects. ApplyFilter turns Source into
 * FilteredSource by asking the report model to split each item's dimension intervals into child
 * items, recursing through items that are already grouped. It can also pad sibling groups so that
 * they all end up with the same set of child captions.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using ALNEVIO.RSProduction.Framework;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
    using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Filter view model whose grouping choice is persisted through GroupedBySetting, while the
    /// dimension list follows whatever Source holds.
    /// </summary>
    public class GroupByDimensionFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Supplies every grouping function; it is assigned only when a backend exists.
        /// </summary>
        private IReportModel _reportModel;
        private bool _enableGroupByDimension = true;
        private ObservableCollection<TimeInterval> _availableTimeIntervals;
        private TimeInterval _selectedTimeInterval;

        /// <summary>
        /// Rebuilt in place or replaced by UpdateAvailableDimensions whenever Source or
        /// ShowAllDimensionTypes changes.
        /// </summary>
        private List<Dimension> _availableDimensions = new List<Dimension>();

        private bool _groupByDimension;
        private bool _normalizeSubGroups = false;
        private bool _showAllDimensionTypes;
        private bool _userRelativeDateNames;
        private Dimension _selectedDimension;

        /// <summary>
        /// The lists, the report model and the default size are set up only when a backend exists.
        /// Without one, AvailableTimeIntervals stays null, so ParseSetting can never succeed.
        /// </summary>
        public GroupByDimensionFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, 
            IReportModel reportModel, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            if (HasBackend)
            {
                AvailableDimensions = new List<Dimension>();
                _reportModel = reportModel;
                AvailableTimeIntervals = new ObservableCollection<TimeInterval>();

                // The Type values here cover 1 to 15, each exactly once, and each one has a case
                // in GetGroupByFunction; the list order is display order, not Type order.
                AvailableTimeIntervals.Add(new TimeInterval { Type = 1, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_QUARTER:sv-SE|Kvartal|en-EN|Quarter", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 2, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_MONTH:sv-SE|Månad|en-EN|Month", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 10, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_WEEK:sv-SE|Vecka|en-EN|Week", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 4, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_WEEKDAY:sv-SE|Veckodag|en-EN|Weekday", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 7, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_HOUR:sv-SE|Timme|en-EN|Hour", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 15, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_HOUR_AND_DATE:sv-SE|Timme och datum|en-EN|Hour and date", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 5, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_DAYOFMONTH:sv-SE|Dag i månaden|en-EN|Day of month", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 6, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_DATE:sv-SE|Datum|en-EN|Date", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 3, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_YEAR_WEEK:sv-SE|År och vecka|en-EN|Year and week", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 8, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_YEAR_MONTH:sv-SE|År och månad|en-EN|Year and month", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 9, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_YEAR_QUARTER:sv-SE|År och kvartal|en-EN|Year and quarter", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 11, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_WHOLE_DATE:sv-SE|Datum (avslutade)|en-EN|Date (whole)", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 12, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_WHOLE_YEAR_WEEK:sv-SE|År och vecka (avslutade)|en-EN|Year and week (whole)", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 13, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_WHOLE_YEAR_MONTH:sv-SE|År och månad (avslutade)|en-EN|Year and month (whole)", true) });
                AvailableTimeIntervals.Add(new TimeInterval { Type = 14, Name = env.GetLanguageString("REPORT_FILTER_GROUPBY_WHOLE_YEAR_QUARTER:sv-SE|År och kvartal (avslutade)|en-EN|Year and quarter (whole)", true) });

                // A newly created backend gets a default size and starts in dimension mode rather
                // than time mode.
                if (BackendInstance.IsNew)
                {
                    Height = 180;
                    Width = 160;
                    GroupByDimension = true;
                }
            }

            // Restores the selection from any setting already present at this point; an empty
            // string is skipped.
            if (!string.IsNullOrEmpty(GroupedBySetting))
            {
                ParseSetting(GroupedBySetting);
            }
        }

        /// <summary>
        /// One selectable time grouping: Type is the number stored after "1:" in the setting, and
        /// Name is the localized label.
        /// </summary>
        public class TimeInterval
        {
            public int Type { get; set; }

            public string Name { get; set; }
        }

        [SLPropertyGrid.Browsable(false)]
        public ObservableCollection<TimeInterval> AvailableTimeIntervals
        {
            get { return _availableTimeIntervals; }
            set { _availableTimeIntervals = value; }
        }

        /// <summary>
        /// Choosing an interval, for example Month with Type 2, stores "1:2" and refilters; setting
        /// null still refilters but keeps the previous string.
        /// </summary>
        [SLPropertyGrid.Browsable(false)]
        public TimeInterval SelectedTimeInterval
        {
            get { return _selectedTimeInterval; }
            set
            {
                if (_selectedTimeInterval != value)
                {
                    _selectedTimeInterval = value;

                    if (_selectedTimeInterval != null)
                    {
                        groupSelection = "1:" + _selectedTimeInterval.Type.ToString();
                        NotifyPropertyChangedGUI(() => GroupedBySetting);
                    }

                    ExecuteFilter();

                    NotifyPropertyChangedGUI(() => SelectedTimeInterval);
                }
            }
        }

        /// <summary>
        /// No equality check, so both this flag and its inverse GroupByTime are re-announced on
        /// every assignment.
        /// </summary>
        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public bool GroupByDimension
        {
            get { return _groupByDimension; }
            set
            {
                _groupByDimension = value;
                NotifyPropertyChangedGUI(() => GroupByDimension);
                NotifyPropertyChangedGUI(() => GroupByTime);
            }
        }

        [FilterSetting]
        public bool NormalizeSubGroups
        {
            get { return _normalizeSubGroups; }
            set
            {
                if (_normalizeSubGroups != value)
                {
                    _normalizeSubGroups = value;

                    NotifyPropertyChangedGUI(() => _normalizeSubGroups);
                }
            }
        }

        /// <summary>
        /// Turning this on lets UpdateAvailableDimensions fall back to every dimension type when
        /// Source offers none.
        /// </summary>
        [FilterSetting]
        public bool ShowAllDimensionTypes
        {
            get { return _showAllDimensionTypes; }
            set
            {
                if (_showAllDimensionTypes != value)
                {
                    _showAllDimensionTypes = value;
                    NotifyPropertyChangedGUI(() => ShowAllDimensionTypes);
                    UpdateAvailableDimensions();
                    NotifyPropertyChangedGUI(() => AvailableDimensions);
                }
            }
        }

        public bool UseRelativeDateNames
        {
            get { return _userRelativeDateNames; }
            set
            {
                if (_userRelativeDateNames != value)
                {
                    _userRelativeDateNames = value;
                    NotifyPropertyChangedGUI(() => _userRelativeDateNames);
                }
            }
        }

        /// <summary>
        /// Derived only, so it changes only through the GroupByDimension setter, which raises its
        /// notification.
        /// </summary>
        [SLPropertyGrid.Browsable(false)]
        public bool GroupByTime
        {
            get
            {
                return !_groupByDimension;
            }
        }

        [FilterSetting]
        public bool EnableGroupByDimension
        {
            get { return _enableGroupByDimension; }
            set
            {
                if (_enableGroupByDimension != value)
                {
                    _enableGroupByDimension = value;
                    NotifyPropertyChangedGUI(() => EnableGroupByDimension);
                } 
            }
        }

        /// <summary>
        /// A fixed, non-localized name.
        /// </summary>
        public override string Name
        {
            get { return "Group by dimension"; }
        }

        [SLPropertyGrid.Browsable(false)]
        public List<Dimension> AvailableDimensions
        {
            get { return _availableDimensions; }
            set { _availableDimensions = value; }
        }

        /// <summary>
        /// Unlike SelectedTimeInterval, clearing this to null neither rewrites the setting nor
        /// refilters.
        /// </summary>
        [SLPropertyGrid.Browsable(false)]
        public Dimension SelectedDimension
        {
            get { return _selectedDimension; }
            set
            {
                if (_selectedDimension != value)
                {
                    _selectedDimension = value;

                    if (_selectedDimension != null)
                    {
                        // The dimension's EntityTypeID becomes the second part of the setting, so
                        // ParseSetting can find it again by comparing ids as lowercase text.
                        groupSelection = "0:" + SelectedDimension.EntityTypeID.ToString();
                        NotifyPropertyChangedGUI(() => GroupedBySetting);
                        ExecuteFilter();
                    }

                    NotifyPropertyChangedGUI(() => SelectedDimension);
                }
            }
        }

        /// <summary>
        /// Persisted form of the grouping choice, as described for ParseSetting.
        /// </summary>
        [FilterSetting]
        public string GroupedBySetting
        {
            get { return groupSelection; }
            set
            {
                try
                {
                    // Parsing runs first, and the string is stored even if parsing returns false.
                    // An exception skips the store and is only logged, so groupSelection keeps its
                    // old value.
                    ParseSetting(value);

                    groupSelection = value;
                    NotifyPropertyChangedGUI(() => GroupedBySetting);
                }
                catch (Exception ex)
                {
                    env?.Log?.Error("While setting GroupedBySetting", ex, "GroupByDimensionFilterViewModel::GroupedBySetting" );
                }
            }

        }

        /// <summary>
        /// Resolves a "kind:value" setting into the selection fields and returns true only when a
        /// matching dimension or interval was found. It writes the fields directly rather than
        /// through the setters, so it neither rewrites groupSelection nor calls ExecuteFilter.
        /// </summary>
        public bool ParseSetting(string value)
        {
            // With either list missing, for example when there is no backend, nothing is resolved.
            if (AvailableDimensions != null && AvailableTimeIntervals != null)
            {
                if (value == null)
                    return false;

                // Splitting on colons and dropping empty parts turns "1:6" into ["1", "6"]; a
                // dimension id is a Guid, which contains no colons.
                var setting = value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                if (setting.Length > 0)
                {
                    int type;

                    if (int.TryParse(setting[0], out type))
                    {
                        // Kind 0 selects a dimension, kind 1 a time interval, and any other number
                        // yields false.
                        if (type == 0)
                        {
                            // group by dimension (category)
                            _groupByDimension = false;

                            // Replaces any earlier selected dimension, with null if no current
                            // dimension has this id, which leaves the filter in time mode.
                            _selectedDimension = (from x in AvailableDimensions where x.EntityTypeID.ToString().ToLower() == setting[1].ToLower() select x).FirstOrDefault();

                            if (_selectedDimension != null)
                            {
                                _groupByDimension = true;

                                // Notifications and the dirty flag are raised inside
                                // dispatcherHelper.Invoke rather than directly.
                                dispatcherHelper.Invoke(() =>
                                {
                                    NotifyPropertyChangedGUI(() => SelectedDimension);
                                    NotifyPropertyChangedGUI(() => GroupByDimension);

                                    // The filter is marked dirty only if it is visible during
                                    // rendering or the context is in design mode.
                                    IsDirty = VisibleDuringRendering || Context.DesignTimeMode;
                                });
                                return true;
                            }

                            return false;
                        }
                        else if (type == 1)
                        {
                            // group by timeinterval
                            if (int.TryParse(setting[1], out type))
                            {
                                _groupByDimension = false;

                                // A Type with no entry, such as "1:99", leaves the interval null
                                // and falls through to return false, with dimension mode already
                                // switched off.
                                _selectedTimeInterval = (from x in AvailableTimeIntervals where x.Type == type select x).FirstOrDefault();

                                if (SelectedTimeInterval != null)
                                {
                                    dispatcherHelper.Invoke(() =>
                                    {
                                        NotifyPropertyChangedGUI(() => SelectedTimeInterval);
                                        NotifyPropertyChangedGUI(() => GroupByDimension);

                                        IsDirty = VisibleDuringRendering || Context.DesignTimeMode;
                                    });

                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached for null lists, an empty or unparsable kind, or an interval type that is not
            // listed.
            return false;
        }

        /// <summary>
        /// Starts empty, so GroupedBySetting reads "" until a selection is made or a setting is
        /// applied.
        /// </summary>
        private string groupSelection = "";

        /// <summary>
        /// Each new source rebuilds the dimension choices; filtering itself is left to the base
        /// class flow.
        /// </summary>
        public override IEnumerable<ReportDataItem> Source
        {
            get { return source; }
            set
            {
                source = value;
                UpdateAvailableDimensions();
            }
        }

        /// <summary>
        /// Keeps AvailableDimensions in step with the dimension types connected to Source's
        /// intervals, then announces the list.
        /// </summary>
        private void UpdateAvailableDimensions()
        {
            if (source != null)
            {
                // Distinct ids of every dimension type connected to any interval of any item;
                // items without intervals are skipped.
                List<Guid> dfias = source.Where(ri => ri.DimensionIntervals != null).SelectMany(ri => ri.DimensionIntervals).SelectMany(p => p.ConnectedDimensions.Keys).Distinct().ToList();
                List<Guid> commonIds = AvailableDimensions.Select(d => d.EntityTypeID).Intersect(dfias).ToList();
                List<Guid> extraIds = dfias.Except(commonIds).ToList();

                //need to remove some that does not exist
                var diff = AvailableDimensions.Select(d => d.EntityTypeID).Except(commonIds).ToList();

                // Worked example: with available dimensions {A, B} and source ids {B, C}, common
                // is {B}, extra is {C}, and diff is {A}. The result is {B, C}, and B keeps its
                // existing object.
                foreach (Guid id in diff)
                {
                    Dimension rem = AvailableDimensions.FirstOrDefault(d => d.EntityTypeID == id);
                    AvailableDimensions.Remove(rem);
                }

                // New entries are built from the item that the model returns for the id, using its
                // ID and Caption.
                foreach (Guid id in extraIds)
                {
                    IRSProxyItem it = model.GetItem(Guid.Empty, id, false);
                    Dimension d = new Dimension { EntityTypeID = it.ID, Name = it.Caption };

                    AvailableDimensions.Add(d);
                }

                // The full list of types is used only when the source yields nothing and showing
                // all types is on. Assigning a new list replaces the reference, not its contents.
                if (AvailableDimensions.Count == 0 && _showAllDimensionTypes)
                {
                    if (model != null)
                        AvailableDimensions = model.AllDimensionTypes.ToList();
                }
            }
            else
            {
                // With no source yet, every dimension type the model knows is offered.
                if (model != null)
                    AvailableDimensions = model.AllDimensionTypes.ToList();
            }

            // Needed even after in-place edits, because the property keeps returning the same List
            // instance.
            NotifyPropertyChangedGUI(() => AvailableDimensions);
        }

        /// <summary>
        /// Maps an interval Type to the matching report model grouping method, which splits
        /// dimension intervals into report items.
        /// </summary>
        private Func<IEnumerable<DimensionInterval>, IEnumerable<ReportDataItem>> GetGroupByFunction(int type)
        {
            switch (type)
            {
                case 1: return _reportModel.GroupByQuarter;
                case 2: return _reportModel.GroupByMonth;
                case 3: return _reportModel.GroupByYearWeek;
                case 4: return _reportModel.GroupByDayOfWeek;
                case 5: return _reportModel.GroupByDayOfMonth;
                case 6: return _reportModel.GroupByDayOfYear;
                case 7: return _reportModel.GroupByHour;
                case 8: return _reportModel.GroupByYearMonth;
                case 9: return _reportModel.GroupByYearQuarter;
                case 10: return _reportModel.GroupByWeek;
                case 11: return _reportModel.GroupByDateWhole;
                case 12: return _reportModel.GroupByYearWeekWhole;
                case 13: return _reportModel.GroupByYearMonthWhole;
                case 14: return _reportModel.GroupByYearQuarterWhole;
                case 15: return _reportModel.GroupByHourAndDate;
            }

            // An unknown type yields null, which ApplyFilter treats as having no time grouping.
            return null;
        }

        /// <summary>
        /// Replaces FilteredSource with a regrouped copy of Source. A grouping that cannot be
        /// resolved returns early and leaves the previous FilteredSource in place.
        /// </summary>
        protected override void ApplyFilter()
        {
            if (Source != null)
            {
                Func<IEnumerable<DimensionInterval>, IEnumerable<ReportDataItem>> GroupByFunction = null;

                // A stored setting whose object is not resolved yet, for example because
                // dimensions were not loaded when it was first parsed, is parsed again here. If
                // that still fails, the filter stops.
                if (groupSelection != null)
                {
                    if ((SelectedTimeInterval == null && groupSelection.StartsWith("1:")) ||
                        (groupSelection.StartsWith("0:") && SelectedDimension == null))
                    {
                        if (!ParseSetting(groupSelection))
                            return;
                    }
                }

                // The time function is looked up whenever an interval is selected, even in
                // dimension mode. Below, a selected dimension in dimension mode takes priority
                // over it.
                if (SelectedTimeInterval != null)
                {
                    GroupByFunction = GetGroupByFunction(SelectedTimeInterval.Type);
                }

                // Filtering stops only if neither a time function nor an active dimension
                // selection is available.
                if (GroupByFunction == null && !(GroupByDimension && SelectedDimension != null))
                    return;

                // A fresh list on each run, so earlier results are never appended to.
                FilteredSource = new List<ReportDataItem>();

                foreach (ReportDataItem item in Source)
                {
                    // Already-grouped items keep their own entry, and their contents are regrouped
                    // beneath it. Ungrouped items are replaced at top level by their groups.
                    if (item.IsGrouped)
                    {
                        // Works on a copy made by the ReportDataItem copy constructor, so the
                        // parent entry added to the result is not the Source item itself.
                        ReportDataItem OutboundInterval = new ReportDataItem(item);

                        (FilteredSource as List<ReportDataItem>).Add(OutboundInterval);

                        // Existing children are grouped one level deeper by GroupReportItem. A
                        // childless grouped item instead gets new children built from its own
                        // intervals.
                        if (OutboundInterval.ReportDataItems != null && OutboundInterval.ReportDataItems.Count > 0)
                        {
                            foreach (ReportDataItem rti in OutboundInterval.ReportDataItems)
                            {
                                GroupReportItem(rti, GroupByFunction, GroupByDimension ? SelectedDimension : null);
                            }
                        }
                        else
                        {
                            OutboundInterval.ReportDataItems = new List<ReportDataItem>();

                            IEnumerable<ReportDataItem> groupedItems = null;

                            if (GroupByDimension && SelectedDimension != null)
                            {
                                groupedItems = _reportModel.GroupByDimension(OutboundInterval.DimensionIntervals, _selectedDimension.EntityTypeID);
                            }
                            else
                            {
                                groupedItems = GroupByFunction(OutboundInterval.DimensionIntervals);
                            }

                            OutboundInterval.ReportDataItems.AddRange(groupedItems);
                        }

                        // Applies to every child, whether it was just created or regrouped, so
                        // each child points back to the copied parent.
                        OutboundInterval.ReportDataItems.ForEach(x =>
                        {
                            //The stucture-built "new ReportDataItem" shares the Dim Intervals of the top parent, 
                            //which are used when drilling using ReportCaption1 etc - this is wrong since
                            //the data cells that are clicked are based on the new DimIntervals which are grouped by (timeinterval)
                            ReportDataItem.ShallowCopy(OutboundInterval, x);

                            x.Parent = OutboundInterval;
                        });
                    }
                    else
                    {
                        // The item itself is not added to the result; only its groups are, each
                        // linked back to it as Parent.
                        IEnumerable<ReportDataItem> groupedItems = null;

                        if (GroupByDimension && SelectedDimension != null)
                        {
                            // ToList materializes the groups, so the objects changed in the loop
                            // below are the same objects added to FilteredSource, even if the
                            // model yields them lazily.
                            groupedItems = _reportModel.GroupByDimension(item.DimensionIntervals, _selectedDimension.EntityTypeID).ToList();
                        }
                        else
                        {
                            groupedItems = GroupByFunction(item.DimensionIntervals).ToList();
                        }
                        // The time function is not checked for null here; the earlier return only
                        // guarantees that one of the two modes can run.
                        if (groupedItems != null)
                        {
                            foreach (var groupedItem in groupedItems)
                            {
                                ReportDataItem.ShallowCopy(item, groupedItem);

                                groupedItem.Parent = item;
                            }

                            (FilteredSource as List<ReportDataItem>).AddRange(groupedItems);
                        }
                    }
                }

                // Padding runs only after every top-level item has been grouped, because it
                // compares children across all siblings.
                if (_normalizeSubGroups)
                {
                    NormalizeSubGroupsRecursive(FilteredSource);
                }
            }
            else
            {
                // No source means no result at all, not an empty list.
                FilteredSource = null;
            }
        }

        /// <summary>
        /// Makes sibling groups share the same set of child captions by adding empty placeholder
        /// children. For example, if P1 has {Jan, Feb} and P2 has {Feb, Mar}, P1 gains Mar and P2
        /// gains Jan.
        /// </summary>
        private void NormalizeSubGroupsRecursive(IEnumerable<ReportDataItem> parents)
        {
            // Collect all children groups

            // Use a dictionary not to get duplicates
            Dictionary<string, ReportDataItem> childGroups = new Dictionary<string, ReportDataItem>();

            // Iterate over all parent groups
            foreach (ReportDataItem rdi in parents)
            {
                // A missing child list becomes empty, so the second loop can still add
                // placeholders to it.
                if (rdi.ReportDataItems == null)
                {
                    rdi.ReportDataItems = new List<ReportDataItem>();
                }
                else
                {
                    // Deeper levels are normalized per parent, among that parent's own children,
                    // and before the placeholders of this level are added. Placeholders therefore
                    // have no children of their own.
                    bool hasSubLevels = false;

                    foreach (ReportDataItem child in rdi.ReportDataItems)
                    {
                        // Check if sub items of this child group has subgroups of its own
                        if (!hasSubLevels && child.ReportDataItems != null && child.ReportDataItems.Count > 0)
                        {
                            hasSubLevels = true;
                        }

                        // Add missing groups for current childgroup
                        if (!childGroups.ContainsKey(child.GroupCaption))
                        {
                            childGroups.Add(child.GroupCaption, child);
                        }
                    }

                    // The recursion is triggered when at least one child has children of its own.
                    if (hasSubLevels)
                    {
                        NormalizeSubGroupsRecursive(rdi.ReportDataItems);
                    }
                }
            }

            // Placeholders are appended after the existing children and copy only the caption,
            // GroupEntity and GroupSortKey from the first sibling that had that caption.
            foreach (ReportDataItem rdi in parents)
            {
                foreach (string key in childGroups.Keys)
                {
                    if (rdi.ReportDataItems.FirstOrDefault(x => x.GroupCaption == key) == null)
                    {
                        ReportDataItem child = new ReportDataItem();
                        child.GroupCaption = key;
                        child.GroupEntity = childGroups[key].GroupEntity;
                        child.GroupSortKey = childGroups[key].GroupSortKey;

                        rdi.ReportDataItems.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively adds grouped children under a report item. Already-grouped items pass the
        /// call down to their leaves, and an ungrouped item gets new children from the model. A
        /// non-null selectedDimension only selects dimension mode; the id used is always the field
        /// _selectedDimension.
        /// </summary>
        private void GroupReportItem(ReportDataItem item, Func<IEnumerable<DimensionInterval>, IEnumerable<ReportDataItem>> GroupByFunction, dynamic selectedDimension = null)
        {
            if (item.IsGrouped)
            {
                // Iterates over a snapshot of the children, and each child is handled by the same
                // method.
                if (item.ReportDataItems != null && item.ReportDataItems.Count > 0)
                {
                    foreach (ReportDataItem subitem in item.ReportDataItems.ToList<ReportDataItem>())
                    {
                        GroupReportItem(subitem, GroupByFunction, selectedDimension);
                    }
                }
                else
                {
                    // A grouped leaf has its flag cleared briefly, so the recursive call takes the
                    // ungrouped branch and appends the new groups to this item. The flag is then
                    // restored.
                    if (item.ReportDataItems == null)
                        item.ReportDataItems = new List<ReportDataItem>();
                    item.IsGrouped = false;
                    GroupReportItem(item, GroupByFunction, selectedDimension);
                    item.IsGrouped = true;
                }
            }
            else
            {
                // Both branches copy Color, DataPoint, DisplayPoint and Payload from the item onto
                // each new child, so the children keep the item's look and data.
                if (selectedDimension != null)
                {
                    // Groups the item's own intervals by the selected dimension type.
                    var dimGroupedItems = _reportModel.GroupByDimension(item.DimensionIntervals, _selectedDimension.EntityTypeID);

                    foreach (ReportDataItem rdi in dimGroupedItems)
                    {
                        rdi.Color = item.Color;
                        rdi.DataPoint = item.DataPoint;
                        rdi.DisplayPoint = item.DisplayPoint;
                        rdi.Payload = item.Payload;
                    }

                    item.ReportDataItems.AddRange(dimGroupedItems);
                }
                else
                {
                    // Uses the passed time function; in this branch it must not be null.
                    var timeGroupedItems = GroupByFunction(item.DimensionIntervals);

                    foreach (ReportDataItem rdi in timeGroupedItems)
                    {
                        rdi.Color = item.Color;
                        rdi.DataPoint = item.DataPoint;
                        rdi.DisplayPoint = item.DisplayPoint;
                        rdi.Payload = item.Payload;
                    }

                    item.ReportDataItems.AddRange(timeGroupedItems);
                }
            }

            // Links every child to this item, including children that existed before the call.
            if (item.ReportDataItems != null)
            {
                item.ReportDataItems.ForEach(x => x.Parent = item);
            }
        }
    }
}
