/*
 * Holds the tri-state scrap reason tree and the category check boxes for a scrap reason filter,
 * and keeps them in step with the list of filtered scrap reasons. Ticking a tree node pushes its
 * state down to the nodes in its AllChildren list, recomputes every parent from its own children,
 * and adds or removes scrap reason items via AddOrRemoveReasonFilter. Ticking a category does the
 * same for every node indexed under it. The category boxes are then recomputed from the tree.
 * ApplyFilter snapshots the current selection string so HasChanges and CanExecute can compare
 * against it, and raises its property notifications through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;
using Microsoft.Practices.Unity;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ScrapReasonFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// A check box for one category of reasons whose tree nodes are looked up in _categoryIndex
        /// by this instance.
        /// </summary>
        public class CategoryState : PropertyChangedBase
        {
            private bool? _selected = false;

            public IRSProxyItem Base { get; set; }
            public bool? Selected
            {
                get
                {

                    return _selected;

                }
                // A null value is stored as false, so the user can only produce true or false
                // here. That lets the bool cast below never see null. Only a real change reaches
                // the controlling filter.
                set
                {

                    if (_selected != value)
                    {
                        if (value == null)
                        {
                            _selected = false;
                        }
                        else
                        {
                            _selected = value;
                        }
                        NotifyPropertyChanged(() => Selected);

                        if (ControllingFilter != null)
                        {
                            ControllingFilter.SetCategory(this, (bool)_selected);

                        }
                    }

                }
            }

            public ScrapReasonFilterViewModel ControllingFilter;

            /// <summary>
            /// Sets the value without calling SetCategory, so UpdateAllCategoryStates can show a
            /// recomputed state, null included, without looping back into the tree.
            /// </summary>
            public void SetNonEscalatingState(bool? state)
            {
                _selected = state;
                NotifyPropertyChanged(() => Selected);
            }
        }

        /// <summary>
        /// One node of the scrap reason tree, with a tri-state check mark shared between parents
        /// and children.
        /// </summary>
        public class ScrapTree : PropertyChangedBase
        {
            private bool? _selected = false;
            private string _name = "";
            private string _amount = "";
            private string _duration = "";

            /// <summary>
            /// Children drives the leaf test and the walk in GetTopmostSelectedNodes, while
            /// _allChildren drives state propagation and DetermineCheckState.
            /// </summary>
            public List<ScrapTree> _children = new List<ScrapTree>();
            private List<ScrapTree> _allChildren = new List<ScrapTree>();
            /// <summary>
            /// A node may list several parents, and each is recomputed when this node changes.
            /// </summary>
            public List<ScrapTree> parentItems = new List<ScrapTree>();
            public IRSProxyItem BackendInstance { get; set; }

            public Color Color { get; set; }

            public List<ScrapTree> AllChildren
            {
                get
                {
                    return _allChildren;
                }
                set
                {
                    _allChildren = value;
                }
            }
            public List<ScrapTree> Children 
            {
                get
                {
                    return _children;
                }
                set
                {
                    _children = value;
                }
            }
            public string Amount
            {
                get { return _amount; }
                set { _amount = value;}
            }
            public string Duration
            {
                get { return _duration;}
                set { _duration = value;}
            }
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    NotifyPropertyChanged(() => Name);
                }
            }
            /// <summary>
            /// As with CategoryState, null from the setter becomes false, so only the
            /// non-escalating path can make a node indeterminate. The tree is updated before the
            /// notification and before the filter list is touched, so AddOrRemoveReasonFilter sees
            /// final states.
            /// </summary>
            public bool? Selected
            {
                get
                {

                    return _selected;

                }
                set
                {

                    if (_selected != value)
                    {
                        if(value == null)
                        {
                            _selected = false;
                        }
                        else
                        {
                            _selected = value;
                        }
                        UpdateCheckState();
                        NotifyPropertyChanged(() => Selected);

                        if (ControllingFilter != null)
                        {
                            ControllingFilter.AddOrRemoveReasonFilter(this);

                        }
                    }

                }
            }

            public ScrapReasonFilterViewModel ControllingFilter;

            /// <summary>
            /// Pushes the new state downward first, then recomputes this node's own parents from
            /// their children.
            /// </summary>
            private void UpdateCheckState()
            {
                if (Children.Count != 0)
                {
                    UpdateChildrenCheckState();
                }

                if (parentItems.Count > 0)
                {
                    foreach (ScrapTree parent in parentItems)
                    {
                        bool? selected = parent.DetermineCheckState();
                        parent.SetNoneEscalatingSelectState(selected);
                    }
                }
            }

            /// <summary>
            /// Runs in two passes. Every child gets the new state with parent updates suppressed,
            /// and only then does each child update its other parents (this node excluded). A
            /// parent recomputed in the first pass would otherwise read siblings that were not yet
            /// changed.
            /// </summary>
            private void UpdateChildrenCheckState()
            {
                foreach (ScrapTree child in _allChildren)
                {
                    child.SetNoneEscalatingSelectState(_selected,null,true);
                }
                foreach (ScrapTree child in _allChildren)
                {
                    child.UpdateParents(this);
                }
            }


            /// <summary>
            /// Sets state without firing AddOrRemoveReasonFilter. Unless ignoreParents is true, it
            /// recomputes parents, which recurse upward the same way.
            /// </summary>
            public void SetNoneEscalatingSelectState(bool? selected, ScrapTree excludeParent = null,bool ignoreParents = false)
            {
                _selected = selected;
                NotifyPropertyChanged(() => Selected);
                if (!ignoreParents)
                {
                    UpdateParents(excludeParent);
                }
            }

            /// <summary>
            /// excludeParent skips the node that is already driving the change, so it is not
            /// recomputed from half-updated children.
            /// </summary>
            public void UpdateParents(ScrapTree excludeParent = null)
            {
                if (parentItems.Count > 0)
                {
                    foreach (ScrapTree parent in parentItems)
                    {
                        if (parent != excludeParent)
                        {
                            bool? selected = parent.DetermineCheckState();
                            parent.SetNoneEscalatingSelectState(selected);
                        }
                    }
                }
            }

            /// <summary>
            /// True when every child is selected, false when none is, null otherwise. With no
            /// children, the first count check is 0 == 0, so an empty node reports true.
            /// </summary>
            private bool? DetermineCheckState()
            {
                if (_allChildren.Where(x => x.Selected == true).Count() == _allChildren.Count)
                {
                    return true;
                }
                else if (_allChildren.Where(x => x.Selected == false).Count() == _allChildren.Count)
                {
                    return false;
                }
                else
                {
                    return null;
                }
            }

        }

        [Category("Visuals")]
        [Description(
            "If true, all filtered causes are shown with graphics in a wrap panel. If false, they are listed horizontally in text and cut off when there is no space left.")]
        [FilterSetting]

        public bool ShowNiceFilterSummary
        {
            // Notifies only on a real change.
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

        protected override void ApplyFilter()
        {
            // Source is passed through unchanged. CalculateScrapReasonSettings is called before
            // the snapshot, so the stored strings match the current selection.
            FilteredSource = Source;
            CalculateScrapReasonSettings();
            // When the filter is inactive, empty strings are stored, so any non-empty selection
            // later counts as a change.
            if (FilterIsActive)
            {
                lastExecutionSettingString = _scrapReasonSelections;
                lastStationFilterSetting = SavedStationFilter;
            }
            else
            {
                lastExecutionSettingString = "";
                lastStationFilterSetting = "";
            }
            // The notifications are marshalled through dispatcherHelper so bindings update on the
            // UI thread.
            dispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChanged(() => FilteredScrapReasonsString);
                NotifyPropertyChanged(() => FilterSummary);
                NotifyPropertyChanged(() => FilteredScrapReasonItems);
                NotifyPropertyChanged(() => CommonSelectedAncestors);
                NotifyPropertyChanged(() => CanExecute);
                NotifyPropertyChanged(() => HasChanges);
                NotifyPropertyChanged(() => FilterIsActive);
                NotifyPropertyChanged(() => FilteredStations);
            });
        }
        public List<CategoryState> InterruptReasonCategories
        {
            get { return _interruptReasonCategories; }
            set
            {
                _interruptReasonCategories = value;
            }
        }

        /// <summary>
        /// The Selected setter calls the plain AddOrRemoveReasonFilter, so ticking a node alone
        /// does not execute the filter. This variant does both.
        /// </summary>
        internal void AddOrRemoveReasonFilterAndUpdate(ScrapTree scrapTree)
        {
            AddOrRemoveReasonFilter(scrapTree);

            ExecuteFilter();
        }

        /// <summary>
        /// Scrap reason nodes, and nodes without a backend instance, update the filter list and the
        /// summaries. Schedule nodes are expanded instead: each entry in their AllChildren that has
        /// no Children is passed back in recursively. Nodes of any other entity type are ignored.
        /// </summary>
        internal void AddOrRemoveReasonFilter(ScrapTree scrapTree)
        {
            if (scrapTree.BackendInstance == null || scrapTree.BackendInstance != null && scrapTree.BackendInstance.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSScrapReason)
            {
                if (scrapTree.BackendInstance != null && scrapTree.BackendInstance.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSScrapReason)
                {

                    // Contains guards keep FilteredScrapReasonItems free of duplicates and make
                    // removal of an absent item a no-op.
                    if (scrapTree.Selected == true)
                    {
                        if (!FilteredScrapReasonItems.Contains(scrapTree.BackendInstance))
                        {
                            FilteredScrapReasonItems.Add(scrapTree.BackendInstance);
                        }
                    }
                    else
                    {
                        if (FilteredScrapReasonItems.Contains(scrapTree.BackendInstance))
                        {
                            FilteredScrapReasonItems.Remove(scrapTree.BackendInstance);
                        }
                    }
                }

                // A node without a backend instance lands here too, so it only triggers the
                // recalculation and the category refresh.
                dispatcherHelper.Invoke(() =>
                {
                    CalculateScrapReasonSettings();
                    NotifyPropertyChangedGUI(() => FilterSummary);
                    NotifyPropertyChangedGUI(() => CanExecute);
                    NotifyPropertyChangedGUI(() => HasChanges);
                });

                UpdateAllCategoryStates();
            }
            else if (scrapTree.BackendInstance == null || scrapTree.BackendInstance.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSScrapReasonSchedule)
            {
                foreach(ScrapTree subTree in scrapTree.AllChildren)
                {
                    if(subTree.Children.Count == 0)
                    {
                        AddOrRemoveReasonFilter(subTree);
                    }
                }             
            }
        }

        /// <summary>
        /// Applies the category's state to every indexed node with parent updates, and registers
        /// each in the filter. A category missing from _categoryIndex changes no nodes, but all
        /// category boxes are still recomputed.
        /// </summary>
        public void SetCategory(CategoryState category, bool _state)
        {
            if (_categoryIndex.ContainsKey(category))
            {
                _categoryIndex[category].ForEach((x) =>
                {
                    x.SetNoneEscalatingSelectState(_state);
                    AddOrRemoveReasonFilter(x);
                });
            }

            UpdateAllCategoryStates();
        }

        /// <summary>
        /// For example, 2 of 3 indexed nodes selected gives null, 3 of 3 gives true and 0 of 3
        /// gives false. An empty node list gives 0 == 0, so true. Categories absent from the index
        /// keep their state.
        /// </summary>
        private void UpdateAllCategoryStates()
        {
            foreach (CategoryState state in InterruptReasonCategories)
            {
                if (_categoryIndex.ContainsKey(state))
                {
                    int selectedCount = _categoryIndex[state].Count((x) => x.Selected == true);
                    if (selectedCount == _categoryIndex[state].Count)
                    {
                        state.SetNonEscalatingState(true);
                    }
                    else if (selectedCount == 0)
                    {
                        state.SetNonEscalatingState(false);
                    }
                    else
                    {
                        state.SetNonEscalatingState(null);
                    }
                }
            }
        }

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


        public bool HasCategories
        {
            get
            {
                // False both when the list is null and when it is empty.
                return _interruptReasonCategories != null &&  _interruptReasonCategories.Count > 0;
            }
        }


        /// <summary>
        /// Compares the R, G, B and A channels with a strict margin of 20. With a.R = 100, b.R =
        /// 119 passes (100 &gt; 99 and 100 &lt; 139), but b.R = 120 fails because 100 &gt; 100 is
        /// false.
        /// </summary>
        public static bool SameColorToEye(System.Windows.Media.Color a, System.Windows.Media.Color b)

        {
            int margin = 20;
            return
                (a.R > b.R - margin && a.R < b.R + margin) &&
                (a.G > b.G - margin && a.G < b.G + margin) &&
                (a.B > b.B - margin && a.B < b.B + margin) &&
                (a.A > b.A - margin && a.A < b.A + margin);
        }

        public string FilterSummary
        {
            // The text is rebuilt on every read and overwrites _filterSummary, so a value set
            // through the setter lasts only until the next read. The inactive text is shown unless
            // the filter is active and FilterType is 0.
            get
            {
            string t = env.GetLanguageString("SCRAP_FILTER_INACTIVE:sv-SE|Filtrera på kassationsorsaker...|en-EN|Filter scrap reasons...", true);
            if (FilterIsActive && FilterType == 0)
            {
                    if (FilteredScrapReasonItems.Count < 1)
                    { 
                        t = env.GetLanguageString("SCRAP_FILTER_NONE_SELECTED", true);
                    }
                    else
                    { 
                        t = env.GetLanguageString("SCRAP_FILTER_ACTIVE:sv-SE|Filtrerade kassationsorsaker:|en-EN|Filtered scraps:", true) + " " + FilteredScrapReasonItems.Count.ToString();
                    }
            }
                _filterSummary = t;
            return _filterSummary;
        }
        set
        {
            if (_filterSummary!= value)
            {
                _filterSummary = value;
                NotifyPropertyChangedGUI(() => FilterSummary);
            }
        }
        }

        /// <summary>
        /// Returns a selected node without descending further. Unselected and indeterminate nodes
        /// are searched through Children. For example, a root with a selected child A and a partly
        /// selected child B whose child B1 is selected yields A and B1. Distinct uses default
        /// equality here.
        /// </summary>
        public List<ScrapTree> GetTopmostSelectedNodes(ScrapTree tree)
        {
            List<ScrapTree> commonAncestorNames = new List<ScrapTree>();
            if (tree.Selected == true)
            {
                commonAncestorNames.Add(tree);
            }
            else if (tree.Children != null)
            {
                foreach (ScrapTree child in tree.Children)
                {
                    commonAncestorNames.AddRange(GetTopmostSelectedNodes(child));
                }
            }
           
            return commonAncestorNames.Distinct().ToList();
        }
        public string FilteredScrapReasonsString
        {
            get
            {
                string scrapTreeString = "";
                // This flag means a first name has already been written.
                // Names come out sorted and comma separated, for example "A, B, C".
                bool firstNameWritten = false;
                // An empty string is returned when ScrapReasonSchedule is null, and
                // CommonSelectedAncestors is read only inside this check.
                if (ScrapReasonSchedule != null)
                {
                    foreach (var name in CommonSelectedAncestors.OrderBy((x) => x.Name))
                    {
                        if (firstNameWritten)
                        {
                            scrapTreeString += ", " + name.Name;
                        }
                        else
                        {
                            scrapTreeString += name.Name;
                            firstNameWritten = true;
                        }
                    }
                }
                
                return scrapTreeString;
            }

            // Assignments are ignored, since the value is always built from the tree.
            set
            {
                
            }
        }

        /// <summary>
        /// Merges top-level selections from different roots in CommonSelectedAncestors.
        /// </summary>
        private class ScrapTreeComparer : IEqualityComparer<ScrapTree>
        {
            /// <summary>
            /// Identical references are equal. A null argument, or a node without a backend
            /// instance, is never equal to a different node.
            /// </summary>
            public bool Equals(ScrapTree x, ScrapTree y)
            {
                // Check whether the compared objects reference the same data.
                if (x == y)
                {
                    return true;
                }

                // Check whether any of the compared objects is null.
                if (x == null || y == null)
                {
                    return false;
                }
                // Check whether the backend instances or the visual properties are equal.
                if (x.BackendInstance == null || y.BackendInstance == null)
                {
                    return false;
                }
               if (x.BackendInstance.ID == x.BackendInstance.ID)
                   {
                       return true;
                   }
                else if ((SameColorToEye(x.Color, y.Color)) && (x.Name.CompareTo(y.Name) == 0))
                {
                       return true;
                   }

                return false;
            }

            // If Equals() returns true for a pair of objects
            // then GetHashCode() must return the same value for these objects.

            public int GetHashCode(ScrapTree tree)
            {
                // Check whether the object is null.
                if (tree == null) 
                { 
                    return 0;
                }

                if (tree.BackendInstance == null)
                {
                    return 0;
                }
                //Calculate the hash code from the name and the color.
                return (tree.Name.ToString() + tree.Color.ToString()).GetHashCode();
            }
        }


        /// <summary>
        /// Collects the topmost selected nodes of every root in ScrapReasonSchedule, then removes
        /// duplicates with ScrapTreeComparer. The setter does nothing.
        /// </summary>
        public List<ScrapTree> CommonSelectedAncestors
        {
            get
            {
                List<ScrapTree> commonAncestorNames = new List<ScrapTree>();
                foreach (ScrapTree scrapTree in ScrapReasonSchedule)
                {
                 commonAncestorNames.AddRange(GetTopmostSelectedNodes(scrapTree));
                }

                return commonAncestorNames.Distinct(new ScrapTreeComparer()).ToList();
            }

            set
            {
            }
        }

        /// <summary>
        /// True when the selection or station filter differs from what ApplyFilter last stored. The
        /// setter does nothing.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return lastExecutionSettingString != _scrapReasonSelections || lastStationFilterSetting != SavedStationFilter;
            }
            set
            {

            }
        }

        /// <summary>
        /// Like HasChanges, but also true whenever the filter is inactive.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                return lastExecutionSettingString != _scrapReasonSelections || lastStationFilterSetting != SavedStationFilter || FilterIsActive == false;
            }
            set
            {

            }
        }

        public RelayCommand ApplyScrapFilterChanges
        {
            get; set;
        }

        public RelayCommand ClearScrapFilter
        {
            get; set;
        }
    }
}
