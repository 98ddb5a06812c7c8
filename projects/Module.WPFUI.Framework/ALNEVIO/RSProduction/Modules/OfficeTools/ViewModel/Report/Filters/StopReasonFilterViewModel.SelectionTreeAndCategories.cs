// The stop reason filter's constructor, the schedule tree and category nodes, the chosen reasons
// and stations, and ApplyFilter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopReasonFilterViewModel : FilterViewModelBase
    {
        private string _stopReasonSelections = "";
        private string _stopCategorySelections = "";
        private string _savedStationFilter = "";
        private bool _filterIsActive;
        private bool microsaved;
        private bool uncatsaved;
        /// <summary>
        /// Set only by ApplyFilter: the selection string in force at the last run, or empty when
        /// the filter was off.
        /// </summary>
        private string lastExecutionSettingString = "";
        private List<StopTree> _allStopReasons = new List<StopTree>();
        /// <summary>
        /// The stop reason nodes listed under each category. SetCategory and
        /// UpdateAllCategoryStates touch only categories that have an entry here.
        /// </summary>
        private Dictionary<CategoryState, List<StopTree>> _categoryIndex = new Dictionary<CategoryState, List<StopTree>>();
        private ObservableCollection<IRSProxyItem> _filteredStopReasonItems = new ObservableCollection<IRSProxyItem>();

        public StopReasonFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            LoadStopReasonAndCategories();
        }

        public override string Name
        {
            get { return "Stop reason filter"; }
        }

        public List<StopTree> StopReasonSchedule { get; set; }

        /// <summary>
        /// Kept in step with the tree by AddOrRemoveReasonFilter. It has only a getter, so one
        /// collection serves for the filter's whole life.
        /// </summary>
        public ObservableCollection<IRSProxyItem> FilteredStopReasonItems
        {
            get { return _filteredStopReasonItems; }
        }

        public ObservableCollection<IRSProxyItem> FilteredStations { get; } = new ObservableCollection<IRSProxyItem>();

        /// <summary>
        /// True when the picks are stored as categories rather than as single stop reasons.
        /// </summary>
        [FilterSetting]
        public bool CategoriesSaved { get; set; }

        /// <summary>
        /// The chosen stations as each ID followed by a colon, like the scrap reason filter's.
        /// </summary>
        [FilterSetting]
        public string SavedStationFilter
        {
            get
            {
                // Rebuilt from FilteredStations on every read and stored back in the field. It is
                // sorted by caption, so the string does not depend on the order of picks. Example:
                // stations 12 "Press" and 7 "Lathe" give "7:12:".
                _savedStationFilter = string.Concat(FilteredStations.OrderBy(x => x.Caption).Select(x => x.ID + ":"));
                return _savedStationFilter;
            }
            set
            {
                // Null is stored as empty. The station list is rebuilt from the string only while
                // loading; at other times the next read overwrites the field from
                // FilteredStations.
                _savedStationFilter = value ?? "";
                if (IsLoading)
                    LoadStations();
            }
        }

        public bool HasStations
        {
            // Reads the stored string, not FilteredStations, so it reflects the list as of the
            // last read or set of SavedStationFilter.
            get { return !string.IsNullOrEmpty(_savedStationFilter); }
        }

        private void LoadStations()
        {
            FilteredStations.Clear();
            foreach (var station in env.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSStation, true))
            {
                // A station is kept when its ID followed by a colon occurs anywhere in the saved
                // string.
                if (_savedStationFilter.Contains(station.ID + ":"))
                    FilteredStations.Add(station);
            }
        }

        /// <summary>
        /// Deselects every stop reason; reset also turns the filter off.
        /// </summary>
        private void ClearFilter(bool reset = false)
        {
            // Each reason is cleared with parents ignored, then synced with loading set. This way
            // neither the parent states nor the settings are recalculated once per reason; the
            // second loop sets the parent states after every reason is false.
            foreach (var stopReason in _allStopReasons)
            {
                stopReason.SetNoneEscalatingSelectState(false, null, true);
                AddOrRemoveReasonFilter(stopReason, true);
            }
            foreach (var stopReason in _allStopReasons)
                stopReason.UpdateParents(null);
            if (reset)
                FilterIsActive = false;
        }

        /// <summary>
        /// Keeps FilteredStopReasonItems in step with a node: a stop reason is added or removed by
        /// its state, a schedule passes on to its leaves. While loading, the settings are not
        /// recalculated.
        /// </summary>
        internal void AddOrRemoveReasonFilter(StopTree stopTree, bool loading)
        {
            var backend = stopTree.BackendInstance;
            // A schedule never goes into the list itself. The call recurses into the leaves of
            // AllChildren (nodes with no Children) and returns, so each leaf call does its own
            // recalculation.
            if (backend != null && backend.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSStopReasonSchedule)
            {
                foreach (StopTree subTree in stopTree.AllChildren.Where(x => x.Children.Count == 0))
                    AddOrRemoveReasonFilter(subTree, loading);
                return;
            }
            // A node with no backend changes no list entry but still leads to the recalculations
            // below.
            if (backend != null)
            {
                if (stopTree.Selected == true && !_filteredStopReasonItems.Contains(backend))
                    _filteredStopReasonItems.Add(backend);
                else if (stopTree.Selected != true && _filteredStopReasonItems.Contains(backend))
                    _filteredStopReasonItems.Remove(backend);
            }
            if (!loading)
                CalculateStopReasonSettings();
            // Runs even while loading, so the category boxes follow each reason change.
            UpdateAllCategoryStates();
        }

        public void SetCategory(CategoryState category, bool state)
        {
            // An unknown category changes no reason; only the category states are refreshed.
            if (_categoryIndex.ContainsKey(category))
            {
                _categoryIndex[category].ForEach(x =>
                {
                    // The parents of each reason are recomputed, since ignoreParents stays false,
                    // and each reason recalculates the settings on its own.
                    x.SetNoneEscalatingSelectState(state);
                    AddOrRemoveReasonFilter(x, false);
                });
            }
            UpdateAllCategoryStates();
        }

        private void UpdateAllCategoryStates()
        {
            if (InterruptReasonCategories == null)
                return;
            foreach (CategoryState state in InterruptReasonCategories.Where(x => _categoryIndex.ContainsKey(x)))
            {
                int selectedCount = _categoryIndex[state].Count(x => x.Selected == true);
                // SetNonEscalatingState does not call back SetCategory, so the refresh cannot
                // loop. Example: a category with 3 reasons, 2 of them selected, becomes null, the
                // mixed state.
                state.SetNonEscalatingState(selectedCount == _categoryIndex[state].Count ? true : selectedCount == 0 ? false : null);
            }
        }

        /// <summary>
        /// The rows pass unchanged: the chosen reasons and stations are read by the calculators
        /// through the report item's applied filters.
        /// </summary>
        protected override void ApplyFilter()
        {
            FilteredSource = Source;
            CalculateStopReasonSettings();
            // Categories are recorded when CategoriesSaved is set, single reasons otherwise.
            lastExecutionSettingString = FilterIsActive ? (CategoriesSaved ? _stopCategorySelections : _stopReasonSelections) : "";
        }

        /// <summary>
        /// Category check box that ticks or clears every stop reason listed under it.
        /// </summary>
        public class CategoryState : PropertyChangedBase
        {
            private bool? _selected = false;

            public IRSProxyItem Base { get; set; }

            public StopReasonFilterViewModel ControllingFilter;

            public bool? Selected
            {
                get { return _selected; }
                set
                {
                    // The comparison happens before null becomes false. So setting null on an
                    // unchecked box still calls SetCategory with false, and this setter never
                    // leaves the box mixed.
                    if (_selected != value)
                    {
                        _selected = value ?? false;
                        NotifyPropertyChanged(() => Selected);
                        if (ControllingFilter != null)
                            ControllingFilter.SetCategory(this, (bool)_selected);
                    }
                }
            }

            /// <summary>
            /// Allows null and calls back no one; UpdateAllCategoryStates uses it to show the
            /// derived state.
            /// </summary>
            public void SetNonEscalatingState(bool? state)
            {
                _selected = state;
                NotifyPropertyChanged(() => Selected);
            }
        }

        /// <summary>
        /// Node of the stop reason schedule tree; a node can have several parents.
        /// </summary>
        public class StopTree : PropertyChangedBase
        {
            private bool? _selected = false;

            /// <summary>
            /// A node lists all its parents here, so a reason under several schedules updates each
            /// of them.
            /// </summary>
            public List<StopTree> parentItems = new List<StopTree>();
            public StopReasonFilterViewModel ControllingFilter;
            public IRSProxyItem BackendInstance { get; set; }
            public System.Windows.Media.Color Color { get; set; }
            public string Name { get; set; }
            public bool IsUncategorizedStop { get; set; }
            public bool IsMicroStop { get; set; }
            public List<StopTree> Children { get; set; } = new List<StopTree>();
            /// <summary>
            /// Selection is pushed down through AllChildren, while Children serves only to tell
            /// whether a node is a leaf.
            /// </summary>
            public List<StopTree> AllChildren { get; set; } = new List<StopTree>();

            public bool? Selected
            {
                get { return _selected; }
                set
                {
                    // Null becomes false after the check, as in CategoryState.
                    if (_selected != value)
                    {
                        _selected = value ?? false;
                        // Children are set first with parents ignored. Then each child recomputes
                        // its parents except this node, whose state is already known; then this
                        // node's own parents are recomputed; only then is the filter list synced.
                        // Example: ticking a schedule of reasons A and B selects both, and a
                        // second schedule holding A and an unticked C turns mixed.
                        foreach (StopTree child in AllChildren)
                            child.SetNoneEscalatingSelectState(_selected, null, true);
                        foreach (StopTree child in AllChildren)
                            child.UpdateParents(this);
                        UpdateParents();
                        NotifyPropertyChanged(() => Selected);
                        if (ControllingFilter != null)
                            ControllingFilter.AddOrRemoveReasonFilter(this, false);
                    }
                }
            }

            public void SetNoneEscalatingSelectState(bool? selected, StopTree excludeParent = null, bool ignoreParents = false)
            {
                _selected = selected;
                NotifyPropertyChanged(() => Selected);
                // When excludeParent is given, that parent keeps its state while the others are
                // recomputed.
                if (!ignoreParents)
                    UpdateParents(excludeParent);
            }

            public void UpdateParents(StopTree excludeParent = null)
            {
                // A parent becomes true when all its AllChildren are true, false when all are
                // false, and null otherwise. Example: 2 of 3 selected gives null. The call on the
                // parent passes no exclusion, so the change climbs to the top of the tree.
                foreach (StopTree parent in parentItems.Where(x => x != excludeParent))
                {
                    var all = parent.AllChildren;
                    parent.SetNoneEscalatingSelectState(all.All(x => x.Selected == true) ? true : all.All(x => x.Selected == false) ? false : null);
                }
            }
        }
    }
}
