/*
 * Holds the tree and category side of the rework reason filter. ReworkTree nodes are tri-state
 * checkboxes: a user change is pushed down to the node's children and then up through every
 * parent. Each such change is reported to the view model through AddOrRemoveReasonFilter. That
 * method keeps FilteredReworkReasonItems in step with the selected rework reason nodes and
 * recomputes each CategoryState from the nodes listed for it in _categoryIndex. ApplyFilter takes
 * a snapshot of the selection string and the station filter, and HasChanges and CanExecute compare
 * the current values against that snapshot. The summary texts are rebuilt from the current
 * selection each time they are read.
 */
using GalaSoft.MvvmLight.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;

using DataRepositoryShared;
using Telerik.Windows.Controls.GridView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReworkReasonFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// The setter raises the GUI notification only when the value actually changes, so
        /// assigning the same value again causes no rebinding.
        /// </summary>
        [Category("Visuals"), Description("If true, all filtered causes are shown with graphics in a wrap panel. If false, they are listed horizontally in text and cut off when there is no space left."), FilterSetting]
        public bool ShowNiceFilterSummary
        {
            get { return _showNiceFilterSummary; }
            set
            {
                if (_showNiceFilterSummary != value)
                {
                    _showNiceFilterSummary = value;
                    NotifyPropertyChangedGUI(() => ShowNiceFilterSummary);
                }
            }
        }

        /// <summary>
        /// Rows are not narrowed here, because FilteredSource is set to Source unchanged. The work
        /// is recomputing the rework reason settings, taking a snapshot of them and refreshing
        /// every binding that depends on them.
        /// </summary>
        protected override void ApplyFilter()
        {
            FilteredSource = Source;

            CalculateReworkReasonSettings();

            //as soon as filter was applied it has no changes, until something is changed, and cannot be reapplied with the same settings
            if (FilterIsActive)
            {
                // After this snapshot HasChanges stays false until the selection or the station
                // filter differs from it. When the filter is inactive, both snapshots become empty
                // strings, so any non-empty current setting counts as a change.
                lastExecutionSettingString = _reworkReasonSelections;
                lastStationFilterSetting = SavedStationFilter;
            }
            else
            {
                lastExecutionSettingString = "";
                lastStationFilterSetting = "";
            }
            // All notifications go through the dispatcher so the bindings refresh on the UI
            // thread. Most of these properties are computed getters that rebuild their values when
            // read.
            dispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChanged(() => FilteredReworkReasonsString);
                NotifyPropertyChanged(() => FilterSummary);
                NotifyPropertyChanged(() => FilteredReworkReasonItems);
                NotifyPropertyChanged(() => CommonSelectedAncestors);
                NotifyPropertyChanged(() => CanExecute);
                NotifyPropertyChanged(() => HasChanges);
                NotifyPropertyChanged(() => FilterIsActive);
                NotifyPropertyChanged(() => FilteredStations);
            });
        }

        /// <summary>
        /// A node in the selection tree. A node can have several entries in parentItems, so one
        /// reason can sit under more than one parent. Propagation and the parent's state use
        /// AllChildren, while the leaf test and the search for topmost selected nodes use Children.
        /// </summary>
        public class ReworkTree : PropertyChangedBase
        {
            /// <summary>
            /// When set, every user change to Selected is reported to this filter straight away;
            /// when null, the change stays inside the tree.
            /// </summary>
            public ReworkReasonFilterViewModel ControllingFilter;
            /// <summary>
            /// Null means some, but not all, of the children are selected. Only
            /// SetNoneEscalatingSelectState stores null.
            /// </summary>
            private bool? _selected = false;
            private string _name = "";
            private string _amount = "";
            private string _duration = "";

            public IRSProxyItem BackendInstance { get; set; }
            public Color Color { get; set; }
            public List<ReworkTree> _children = new List<ReworkTree>();
            private List<ReworkTree> _allChildren = new List<ReworkTree>();

            public List<ReworkTree> AllChildren
            {
                get{ return _allChildren; }
                set{ _allChildren = value;}
            }
            
            public List<ReworkTree> Children
            {
                get { return _children; }
                set { _children = value; }
            }
            public string Amount 
            { 
                get { return _amount;} 
                set { _amount = value; } 
            }
            public string Duration
            {
                get { return _duration; }
                set { _duration = value; }
            }
            public string Name 
            { 
                get{ return _name;}
                set 
                { 
                    _name = value; 
                    NotifyPropertyChanged(() => Name); 
                }
            }

            /// <summary>
            /// Assigning null, as a click on an indeterminate box can, is turned into false. The
            /// order matters: the state is propagated first, then the notification is raised, then
            /// the filter is told. A schedule node's leaf descendants therefore already hold the
            /// new state when AddOrRemoveReasonFilter recurses into them.
            /// </summary>
            public bool? Selected
            {
                get{ return _selected; }
                set
                {
                    if (Selected != value)
                    {
                        if (value != null)
                        {
                            _selected = (bool)value;
                        }
                        else
                        {
                            _selected = false;
                        }
                        UpdateCheckState();
                        NotifyPropertyChanged(() => Selected);

                        //dynamic update of the immediate selected rework filter
                        if (ControllingFilter != null)
                        {
                            ControllingFilter.AddOrRemoveReasonFilter(this);
                        }
                    }
                }
            }

            public List<ReworkTree> parentItems = new List<ReworkTree>();

            /// <summary>
            /// Pushes this node's state to its children, then recomputes each parent. Each
            /// recomputed parent continues upward, because ignoreParents is false.
            /// </summary>
            private void UpdateCheckState()
            {
                if(Children.Count != 0)
                {
                    UpdateChildrenCheckState();
                }

                if(parentItems.Count > 0)
                {
                    foreach (var p in parentItems)
                    {
                        var t = p.DetermineCheckState(); //determine check state of non leaf items
                        p.SetNoneEscalatingSelectState(t, excludeParent: null, ignoreParents: false);
                    }
                }
            }

            /// <summary>
            /// This works in two passes. If the children updated their parents during the first
            /// loop, this node would be recomputed while some siblings still held the old state,
            /// and it could become null halfway through. The second pass then reads that changed
            /// _selected for the remaining children.
            /// </summary>
            private void UpdateChildrenCheckState()
            {
                //mark all children with same state as parent
                foreach (var m in _allChildren)
                {
                    m.SetNoneEscalatingSelectState(_selected, ignoreParents: true);
                }

                // determine if children have relation to other trees
                foreach (var m in _allChildren)
                {
                    // Each child refreshes its other parents, and this node is excluded because
                    // its state is already decided.
                    m.UpdateParents(this); // be careful not to self-reference this and update i self.
                }
            }

            /// <summary>
            /// Writes the field directly, bypassing the Selected setter. That means nothing is
            /// pushed downward, ControllingFilter is not called, and null can be stored. Unless
            /// ignoreParents is true, the change still travels upward, skipping excludeParent.
            /// </summary>
            public void SetNoneEscalatingSelectState(bool? selected, ReworkTree excludeParent = null, bool ignoreParents = false)
            {
                _selected = selected;
                NotifyPropertyChanged(() => Selected);
                if (!ignoreParents)
                {
                    UpdateParents(excludeParent);
                }
            }

            /// <summary>
            /// Each recomputed parent calls this again for its own parents, so a change reaches
            /// every ancestor. For example, a leaf under schedule A, which sits under root R,
            /// recomputes A and then R.
            /// </summary>
            public void UpdateParents(ReworkTree excludeParent = null)
            {
                if (parentItems.Count > 0)
                {
                    foreach (var p in parentItems)
                    {
                        //exclude escalating up the parent
                        if (p != excludeParent)
                        {
                            var t = p.DetermineCheckState();
                            p.SetNoneEscalatingSelectState(t, excludeParent: null, ignoreParents: false);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns true when all of AllChildren are true, false when all are false, and null
            /// otherwise. An indeterminate child therefore makes the parent indeterminate. With no
            /// children, 0 == 0, so the result is true. Example: children true, true, false give
            /// 2≠3 and 1≠3, so null.
            /// </summary>
            private bool? DetermineCheckState()
            {
                // check for all selected
                if (_allChildren.Count(x => x.Selected == true) == _allChildren.Count)
                {
                    return true;
                }
                //check for 0
                else if (_allChildren.Count(x => x.Selected == false) == _allChildren.Count)
                {
                    return false;
                }
                else
                {
                    return null;
                }
            }
           
        }

        /// <summary>
        /// A tri-state checkbox for one category. The nodes it controls are the list stored under
        /// this instance in _categoryIndex.
        /// </summary>
        public class CategoryState : PropertyChangedBase
        {
            public ReworkReasonFilterViewModel ControllingFilter;

            public IRSProxyItem Base { get; set; }

            private bool? _selected = false;
            public bool? Selected
            {
                get { return _selected; }
                // Null is turned into false before SetCategory is called, so the bool cast there
                // cannot fail.
                set
                {
                    if (Selected != value)
                    {
                        if (value != null) { _selected = value; }
                        else { _selected = false; }
                        NotifyPropertyChanged(() => Selected);
                        if(ControllingFilter != null)
                        { 
                            ControllingFilter.SetCategory(this, (bool)_selected);
                        }
                    }
                }
            }
            /// <summary>
            /// Used by UpdateAllCategoryStates to show the combined state without calling
            /// SetCategory again, which would start another round of updates.
            /// </summary>
            public void SetNonEscalatingState(bool? state)
            {
                _selected = state;
                NotifyPropertyChanged(() => Selected);
            }
        }
        public List<CategoryState> InterruptReasonCategories
        {
            get
            {
                return _interruptReasonCategories;
            }
            set
            {
                _interruptReasonCategories = value;
            }
        }

        /// <summary>
        /// Syncs this node into the filter, then runs ExecuteFilter immediately instead of waiting
        /// for the apply command.
        /// </summary>
        internal void AddOrRemoveReasonFilterAndUpdate(ReworkTree ReworkTree)
        {
            AddOrRemoveReasonFilter(ReworkTree);
            ExecuteFilter();
        }
        /// <summary>
        /// For a rework reason node, its backend item is added to or removed from
        /// FilteredReworkReasonItems according to Selected. Settings and summary bindings are then
        /// refreshed and the category states recomputed. For a schedule node, it recurses into the
        /// childless entries of AllChildren.
        /// </summary>
        internal void AddOrRemoveReasonFilter(ReworkTree ReworkTree)
        {
            if(ReworkTree.BackendInstance == null || (ReworkTree.BackendInstance != null && ReworkTree.BackendInstance.EntityTypeID == RSEntityTypes.RSReworkReason))
            {
                if (ReworkTree.BackendInstance != null && ReworkTree.BackendInstance.EntityTypeID == RSEntityTypes.RSReworkReason)
                {
                    // An indeterminate node counts as not selected. The Contains checks keep the
                    // list free of duplicates when the same reason arrives through several
                    // parents.
                    if (ReworkTree.Selected == true)
                    {
                        if (!FilteredReworkReasonItems.Contains(ReworkTree.BackendInstance)) { FilteredReworkReasonItems.Add(ReworkTree.BackendInstance); };
                    }
                    else
                    {
                        if (FilteredReworkReasonItems.Contains(ReworkTree.BackendInstance)) { FilteredReworkReasonItems.Remove(ReworkTree.BackendInstance); };
                    }
                }

                // The notifications are raised inside the same dispatcher call, after the
                // recalculation, so FilterSummary, CanExecute and HasChanges read the recalculated
                // settings.
                dispatcherHelper.Invoke(() =>
                {
                    CalculateReworkReasonSettings();
                    NotifyPropertyChangedGUI(() => FilterSummary);
                    NotifyPropertyChangedGUI(() => CanExecute);
                    NotifyPropertyChangedGUI(() => HasChanges);
                });

                UpdateAllCategoryStates();
            }
            else if (ReworkTree.BackendInstance == null || ReworkTree.BackendInstance.EntityTypeID == RSEntityTypes.RSReworkReasonSchedule)
            {
                // Only entries with no Children are passed on. Each one's own state, already set
                // by propagation, decides whether it is added or removed.
                foreach (ReworkTree child in ReworkTree.AllChildren)
                {
                    if (child.Children.Count == 0)
                    {
                        AddOrRemoveReasonFilter(child);
                    }
                }
            }
        }

        /// <summary>
        /// Sets every node listed for the category; each node still updates its parents but does
        /// not push the state to its children. Each node is then synced into the filter. A category
        /// that is not in the index only triggers the state refresh.
        /// </summary>
        public void SetCategory(CategoryState category, bool _state)
        {
            if (_categoryIndex.ContainsKey(category))
            {
                _categoryIndex[category].ForEach(x => 
                { 
                    x.SetNoneEscalatingSelectState(_state); 
                    AddOrRemoveReasonFilter(x);
                });
            }
            UpdateAllCategoryStates();
        }

        /// <summary>
        /// Counts the listed nodes that are true: all of them gives true, none gives false,
        /// anything else gives null. For example, 3 of 5 gives null, and an empty list gives true.
        /// Categories missing from the index keep their state. InterruptReasonCategories must be
        /// non-null here.
        /// </summary>
        private void UpdateAllCategoryStates()
        {
            foreach (var category in this.InterruptReasonCategories)
            {
                if (_categoryIndex.ContainsKey(category))
                {
                    int state = _categoryIndex[category].Count(x => x.Selected == true);
                    if (state == _categoryIndex[category].Count)
                    {
                        category.SetNonEscalatingState(true);
                    }
                    else if (state == 0)
                    {
                        category.SetNonEscalatingState(false);
                    }
                    else
                    {
                        category.SetNonEscalatingState(null);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same change check as ShowNiceFilterSummary.
        /// </summary>
        [FilterSetting]
        public bool AlignSummaryRight
        {
            get { return _alignSummaryRight; }
            set
            {
                if (_alignSummaryRight != value)
                {
                    _alignSummaryRight = value;
                    NotifyPropertyChangedGUI(() => AlignSummaryRight);
                }
            }
        }

        /// <summary>
        /// Null-safe, but no change notification for it is raised here.
        /// </summary>
        public bool HasCategories { get { return _interruptReasonCategories != null && _interruptReasonCategories.Count > 0; } }




        /// <summary>
        /// Every channel of the two colors, alpha included, must differ by less than 20. A
        /// difference of exactly 20 fails: R values of 100 and 119 match, but 100 and 120 do not.
        /// The byte channels are widened to int, so b.R - 20 may go below zero without wrapping.
        /// </summary>
        public static bool SameColorToEye(Color a, Color b)
        {
            int EyeComp = 20; // +- 20 
            return a.R > b.R - EyeComp && a.R < b.R + EyeComp && a.G > b.G - EyeComp && a.G < b.G + EyeComp && a.B > b.B - EyeComp && a.B < b.B + EyeComp && a.A > b.A - EyeComp && a.A < b.A + EyeComp;
        }

        /// <summary>
        /// Rebuilt on every read, which overwrites _filterSummary, so a value given to the setter
        /// lasts only until the next read. The inactive text is used unless FilterIsActive is true
        /// and FilterType is 0. An empty selection gets its own text; otherwise the label is
        /// followed by the count.
        /// </summary>
        public string FilterSummary
        {
            get
            {
                string summary = env.GetLanguageString("Rework_FILTER_INACTIVE:sv-SE|Filtrera på kassationsorsaker...|en-EN|Filter Rework reasons...", true);
                if (FilterIsActive && FilterType == 0)
                {
                    if (FilteredReworkReasonItems.Count < 1)
                    {
                        summary = env.GetLanguageString("Rework_FILTER_NONE_SELECTED", true);
                    }
                    else
                    {
                        summary = env.GetLanguageString("Rework_FILTER_ACTIVE:sv-SE|Filtrerade kassationsorsaker:|en-EN|Filtered Reworks:", true) + " " + FilteredReworkReasonItems.Count.ToString();
                    }
                }
                _filterSummary = summary;
                return _filterSummary;
            }
            set
            {
                if (_filterSummary != value)
                {
                    _filterSummary = value;
                    NotifyPropertyChangedGUI(() => FilterSummary);
                }
            }
        }

        /// <summary>
        /// Depth-first search. A fully selected node is returned without looking further down, so
        /// its whole subtree appears as one entry. False and indeterminate nodes are searched
        /// through their Children. Example: if schedule A is fully checked, the result is [A]; if
        /// only leaf x under A is checked, the result is [x].
        /// </summary>
        public List<ReworkTree> GetTopmostSelectedNodes(ReworkTree tree)
        {
            List<ReworkTree> result = new List<ReworkTree>();
            if (tree.Selected == true)
            {
                result.Add(tree);
            }
            else if (tree.Children != null)
            {
                foreach (var child in tree.Children)
                {
                    result.AddRange(GetTopmostSelectedNodes(child));
                }
            }
            return result.Distinct().ToList();
        }
        /// <summary>
        /// Joins the names of CommonSelectedAncestors, sorted by name, with ", ". The firstOne flag
        /// prevents a separator in front of the first name. The result is empty when
        /// ReworkReasonSchedule is null or nothing is selected, and the setter ignores any value.
        /// </summary>
        public string FilteredReworkReasonsString
        {
            get
            {
                string SelectedReworkReason = "";
                bool firstOne = false;
                if (ReworkReasonSchedule != null)
                {
                    foreach(var sched_item in CommonSelectedAncestors.OrderBy(x => x.Name))
                    {

                        if (firstOne)
                        {
                            SelectedReworkReason += ", " + sched_item.Name;
                        }
                        else
                        {
                            SelectedReworkReason += sched_item.Name;
                            firstOne = true;
                        }
                    }
                }             
                return SelectedReworkReason;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gathers the topmost selected nodes from every schedule root. It then removes duplicates
        /// with ReworkTreeComparer, so a reason reached through several roots is listed once.
        /// </summary>
        public List<ReworkTree> CommonSelectedAncestors
        {
            get
            {
                List<ReworkTree> newCommonSelectedAncestor = new List<ReworkTree>();
                foreach (var tree in ReworkReasonSchedule)
                {
                    newCommonSelectedAncestor.AddRange(GetTopmostSelectedNodes(tree));
                }
                return newCommonSelectedAncestor.Distinct(new ReworkTreeComparer()).ToList();
            }
            set
            {
            }
        }

        /// <summary>
        /// Two different node instances are equal only when both have a backend item and either
        /// their IDs match, or their colors are within SameColorToEye tolerance and their names
        /// compare equal. The hash is built from the name and the color text.
        /// </summary>
        private class ReworkTreeComparer : IEqualityComparer<ReworkTree>
        {
            public bool Equals(ReworkTree x, ReworkTree y)
            {
                // Check whether the compared objects reference the same data.
                if (ReferenceEquals(x, y)) { return true; }

                if (x is null || y is null) { return false; }
                if (x.BackendInstance is null || y.BackendInstance is null) { return false; }
                return x.BackendInstance.ID == y.BackendInstance.ID || 
                    (SameColorToEye(x.Color, y.Color) && x.Name.CompareTo(y.Name) == 0); 
            }

            public int GetHashCode(ReworkTree tree)
            {
                if (tree is null) { return 0; }
                if (tree.BackendInstance is null) { return 0; }
                return (tree.Name.ToString() + tree.Color.ToString()).GetHashCode(); 
            }
        }

        /// <summary>
        /// True when the current selection string or the station filter differs from the snapshot
        /// taken in ApplyFilter; the setter does nothing.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return lastExecutionSettingString != _reworkReasonSelections || lastStationFilterSetting != SavedStationFilter;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same comparison as HasChanges, but also true whenever the filter is inactive, so an
        /// inactive filter can always be applied.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                return lastExecutionSettingString != _reworkReasonSelections || lastStationFilterSetting != SavedStationFilter || !FilterIsActive;
            }
            set
            {
            }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand ApplyReworkFilterChanges { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand ClearReworkFilter { get; set; }


    }
}
