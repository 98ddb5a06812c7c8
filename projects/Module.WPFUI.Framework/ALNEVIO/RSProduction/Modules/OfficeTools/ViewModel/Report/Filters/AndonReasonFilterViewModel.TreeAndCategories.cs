/*
 * Keeps the selection state of an andon reason filter in step across three views: a tree of
 * AndonTree nodes, a flat list of the selected backend reason items, and category checkboxes that
 * select groups of nodes at once. A node's Selected setter pushes its state down to its children
 * and up to its parents, then calls back into AddOrRemoveReasonFilter, which adds or removes leaf
 * reasons in FilteredAndonReasonItems and refreshes the category tri-states. ApplyFilter stores
 * the selection and station settings of the last run, and HasChanges and CanExecute compare the
 * current settings against that snapshot. The summary texts and the topmost selected nodes are
 * rebuilt from the tree each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// Andon (Interrupt Reason) filter
    /// </summary>
    public partial class AndonReasonFilterViewModel : FilterViewModelBase
    {
        [System.ComponentModel.Category("Visuals")]
        [System.ComponentModel.Description("If true, all filtered causes are shown with graphics in a wrap panel." +
                                           " If false, they are listed horizontally in text and cut off when there is no space left.")]
        [FilterSetting]
        public bool ShowNiceFilterSummary
        {
            get { return _showNiceFilterSummary; }
            set
            {
                // The equality guard keeps a repeated assignment from raising a redundant GUI
                // notification.
                if (_showNiceFilterSummary != value)
                {
                    _showNiceFilterSummary = value;
                    NotifyPropertyChangedGUI(() => ShowNiceFilterSummary);
                }
            }
        }

        #region Filter list creation
        /// <summary>
        /// Source is passed through unchanged. The work here is taking the settings snapshot and
        /// raising the notifications that depend on it.
        /// </summary>
        protected override void ApplyFilter()
        {
            FilteredSource = Source;
            CalculateAndonReasonSettings();
            // store the last execution settings for the "change" function
            if (FilterIsActive)
            {
                // While the filter is active, the current selection string and station filter
                // become the baseline for HasChanges and CanExecute. When it is inactive, both
                // baselines are cleared instead.
                lastExecutionSettingString = _AndonReasonSelections;
                lastStationFilterSetting = SavedStationFilter;
            }
            else
            {
                lastExecutionSettingString = "";
                lastStationFilterSetting = "";
            }

            // All the dependent properties are re-announced on the dispatcher so that bound
            // controls re-read them on the UI thread.
            dispatcherHelper.Invoke(() =>
            {
                NotifyPropertyChanged(() => FilteredAndonReasonsString);
                NotifyPropertyChanged(() => FilterSummary);
                NotifyPropertyChanged(() => FilteredAndonReasonItems);
                NotifyPropertyChanged(() => CommonSelectedAncestors);
                NotifyPropertyChanged(() => CanExecute);
                NotifyPropertyChanged(() => HasChanges);
                NotifyPropertyChanged(() => FilterIsActive);
                NotifyPropertyChanged(()=> FilteredStations);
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
        /// Makes the selection change and runs the filter right away. Use AddOrRemoveReasonFilter
        /// alone when several changes should be applied as a batch.
        /// </summary>
        internal void AddOrRemoveReasonFilterAndUpdate(AndonReasonFilterViewModel.AndonTree AndonTree)
        {
            AddOrRemoveReasonFilter(AndonTree);
            ExecuteFilter();
        }

        /// <summary>
        /// The first branch handles nodes with no backend item and RSAndonReason leaves; only
        /// leaves change the item list. Any other backend type reaches the else branch, and of
        /// those only RSAndonReasonSchedule nodes recurse into their leaves. Other types are
        /// ignored.
        /// </summary>
        internal void AddOrRemoveReasonFilter(AndonTree AndonTree)
        {
            if (AndonTree.BackendInstance == null || (AndonTree.BackendInstance != null && AndonTree.BackendInstance.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSAndonReason))
            {
                if (AndonTree.BackendInstance != null && AndonTree.BackendInstance.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSAndonReason)
                {
                    // A Selected value of null or false both count as deselected and lead to
                    // removal.
                    if (AndonTree.Selected != null && AndonTree.Selected == true)
                    {
                        // The Contains checks keep the list free of duplicates and make a repeated
                        // add or remove harmless.
                        if (!FilteredAndonReasonItems.Contains(AndonTree.BackendInstance)) FilteredAndonReasonItems.Add(AndonTree.BackendInstance);
                    }
                    else
                    {
                        if (FilteredAndonReasonItems.Contains(AndonTree.BackendInstance)) FilteredAndonReasonItems.Remove(AndonTree.BackendInstance);
                    }
                }

                // This runs once per leaf. A schedule node with 10 leaves therefore recalculates
                // the settings and notifies 10 times.
                dispatcherHelper.Invoke(() =>
                {
                    CalculateAndonReasonSettings();
                    NotifyPropertyChangedGUI(() => FilterSummary);
                    NotifyPropertyChangedGUI(() => CanExecute);
                    NotifyPropertyChangedGUI(() => HasChanges);
                });

                // Category checkboxes are recomputed after every change, because a single leaf can
                // flip a category between all, none and partial.
                UpdateAllCategoryStates();
            }
            else
            {
                if (AndonTree.BackendInstance == null || AndonTree.BackendInstance.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSAndonReasonSchedule)
                {
                    // Leaves are picked out of AllChildren by having no Children. Tree propagation
                    // sets descendants through SetNoneEscalatingSelectState, which does not touch
                    // the item list, so this loop is what syncs those descendants into it.
                    foreach (AndonTree child in AndonTree.AllChildren)
                    {
                        if (child.Children.Count == 0)
                        { // Only children with no childern are real AndonReasons
                            AddOrRemoveReasonFilter(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every indexed node in the category gets the new state, with parents updated, and is then
        /// synced into the item list. A category missing from the index only has the states
        /// refreshed.
        /// </summary>
        public void SetCategory(CategoryState category, bool _state)
        {
            if (_categoryIndex.ContainsKey(category))
            {
                _categoryIndex[category].ForEach(x => { x.SetNoneEscalatingSelectState(_state); AddOrRemoveReasonFilter(x); });
            }
            UpdateAllCategoryStates();
        }

        /// <summary>
        /// Maps each category to a tri-state: all nodes selected gives true, none gives false, and
        /// a mix gives null. For example, 1 of 3 selected gives null. An empty node list counts as
        /// all selected (0 == 0) and gives true.
        /// </summary>
        private void UpdateAllCategoryStates()
        {
            foreach (CategoryState state in InterruptReasonCategories)
            {
                if (_categoryIndex.ContainsKey(state))
                {
                    var countSelected = _categoryIndex[state].Count(x => x.Selected == true);
                    if (countSelected == _categoryIndex[state].Count)
                    {
                        state.SetNonEscalatingState(true);
                    }
                    else
                    {
                        if (countSelected == 0)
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
                // A null list and an empty list both report no categories.
                return _interruptReasonCategories != null && _interruptReasonCategories.Count > 0;
            }
        }

        /// <summary>
        /// A checkbox for one reason category. Its ControllingFilter applies a user toggle to every
        /// node in that category.
        /// </summary>
        public class CategoryState : Framework.Model.PropertyChangedBase
        {
            public Framework.Data.Model.IRSProxyItem Base { get; set; }
            public AndonReasonFilterViewModel ControllingFilter;

            private bool? _selected = false;
            public bool? Selected
            {
                get { return _selected; }
                // A null from the UI is coerced to false, so clicking an indeterminate box
                // deselects the category. The cast on the SetCategory call relies on this
                // coercion.
                set 
                {
                    if (Selected != value)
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
                        if (ControllingFilter != null) ControllingFilter.SetCategory(this, (bool)_selected);
                    }
                }
            }

            /// <summary>
            /// Sets the state, including null, without calling SetCategory. UpdateAllCategoryStates
            /// uses it, and going through Selected would recurse back into SetCategory.
            /// </summary>
            public void SetNonEscalatingState(bool? state)
            {
                _selected = state;
                NotifyPropertyChanged(() => Selected);
            }
        }


        /// <summary>
        /// A node in the reason tree. A node may have several parents in parentItems, and a state
        /// change always propagates down first, then up.
        /// </summary>
        public class AndonTree : Framework.Model.PropertyChangedBase
        {
            public AndonReasonFilterViewModel ControllingFilter;
            public Framework.Data.Model.IRSProxyItem BackendInstance { get; set; }
            private bool? _selected = false;
            private string _name = "", _amount = "", _duration = "";
            public System.Windows.Media.Color Color { get; set; }
            private List<AndonTree> _allChildren = new List<AndonTree>();
            /// <summary>
            /// Used for pushing state down and for finding leaves. Because leaves are picked out of
            /// it by their Children count, it may hold more than the direct children.
            /// </summary>
            public List<AndonTree> AllChildren
            {
                get { return _allChildren; }
                set { _allChildren = value; }
            }
            public List<AndonTree> _children = new List<AndonTree>();
            public List<AndonTree> Children { get => _children; set => _children = value; }
            /// <summary>
            /// Every parent is recomputed when this node changes, so a node shared by two branches
            /// keeps both of them consistent.
            /// </summary>
            public List<AndonTree> parentItems = new List<AndonTree>();
            public string Amount
            {
                get { return _amount; }
                set { _amount = value; }
            }
            public string Duration
            {
                get { return _duration; }
                set { _duration = value; }
            }
            public string Name
            {
                get { return _name; }
                set
                { {
                        _name = value;
                        NotifyPropertyChanged(() => Name);
                    }
                }
            }
            public bool? Selected
            {
                get
                {
                    return _selected;
                }
                // The order matters. The node's own state is set first, then it propagates through
                // the tree, then bindings are notified, and only then is the filter updated, so
                // the filter sees the finished tree.
                set
                {
                    if (Selected != value)
                    {
                        if (value == null) { _selected = false; }
                        else { _selected = value; }
                        UpdateCheckState();
                        NotifyPropertyChanged(() => Selected);
                        if (ControllingFilter != null) { ControllingFilter.AddOrRemoveReasonFilter(this); }
                    }
                }
            }

            /// <summary>
            /// Children adopt this node's state, and then each parent re-derives its tri-state from
            /// its own children.
            /// </summary>
            private void UpdateCheckState()
            {
                if (Children.Count != 0) { UpdateChildrenCheckState(); }
                if (parentItems.Count > 0)
                {
                    foreach (AndonTree parent in parentItems)
                    {
                        bool? check = parent.DetermineCheckState();
                        parent.SetNoneEscalatingSelectState(check);
                    }
                }
            }

            /// <summary>
            /// Two passes: the first sets every child with parent updates suppressed, so no parent
            /// is recomputed while siblings are still stale. The second pass refreshes each child's
            /// other parents and excludes this node, whose state is already final.
            /// </summary>
            private void UpdateChildrenCheckState()
            {
                foreach (AndonTree child in _allChildren)
                {
                    child.SetNoneEscalatingSelectState(_selected, null, true);
                }
                foreach (AndonTree child in _allChildren)
                {
                    child.UpdateParents(this);
                }
            }

            /// <summary>
            /// Writes the state directly, without running the Selected setter's filter callback.
            /// Parents are updated unless ignoreParents is set, and excludeParent skips one parent.
            /// </summary>
            public void SetNoneEscalatingSelectState(bool? selected, AndonTree excludeParent = null, bool ignoreParents = false)
            {
                _selected = selected;
                NotifyPropertyChanged(() => Selected);
                if (!ignoreParents) { UpdateParents(excludeParent); }
            }

            public void UpdateParents(AndonTree excludeParent = null)
            {
                if (parentItems.Count > 0)
                { foreach (AndonTree parent in parentItems)
                    { if(parent != excludeParent)
                        {
                            bool? check = parent.DetermineCheckState();
                            parent.SetNoneEscalatingSelectState(check);
                        }
                    }
                }
            }
            /// <summary>
            /// For example, with 4 children and 2 selected, the result is null. A child in the null
            /// state stops both counts from matching, which also gives null. A node with no
            /// children returns true.
            /// </summary>
            private bool? DetermineCheckState()
            {
                if (_allChildren.Count(x => x.Selected == true) == _allChildren.Count)
                {
                    return true;
                }
                if (_allChildren.Count(x => x.Selected == false) == _allChildren.Count) { return false; }
                else return null;
            }

        }
        #endregion
        /// <summary>
        /// Nodes without a backend item are equal only when they are the same reference. Otherwise
        /// two nodes match on the same backend ID, or on a near-identical color plus an identical
        /// name.
        /// </summary>
        private class AndonTreeComparer : System.Collections.Generic.IEqualityComparer<AndonReasonFilterViewModel.AndonTree>
        {
            public bool Equals(AndonTree x, AndonTree y)
            {
                //Check whether the compared objects reference the same data.
                if (Object.ReferenceEquals(x, y)) return true;

                //Check whether any of the compared objects is null.
                if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                    return false;

                if (x.BackendInstance == null || y.BackendInstance == null) { return false; }
                //Check whether subject's properties are equal.
                return x.BackendInstance.ID == y.BackendInstance.ID || (AndonReasonFilterViewModel.SameColorToEye(x.Color, y.Color) && x.Name.CompareTo(y.Name) == 0);
            }

            // If Equals() returns true for a pair of objects 
            // then GetHashCode() must return the same value for these objects.

            public int GetHashCode(AndonTree tree)
            {
                //Check whether the object is null
                if (System.Object.ReferenceEquals(tree, null)) return 0;

                //Check whether the subject reference null.
                if (tree.BackendInstance == null) return 0;

                //Calculate the hash code from name and color.
                return (tree.Name.ToString() + tree.Color.ToString()).GetHashCode();
            }


        }

        /// <summary>
        /// Each channel, alpha included, must differ by less than the tolerance. For example, R 100
        /// against 119 matches, but 100 against 120 fails because 100 &gt; 100 is false.
        /// </summary>
        public static bool SameColorToEye(System.Windows.Media.Color a, System.Windows.Media.Color b)
        {
            int sameColor = 20;
            return (a.R > b.R - sameColor && a.R < b.R + sameColor) &&
                   (a.G > b.G - sameColor && a.G < b.G + sameColor) &&
                   (a.B > b.B - sameColor && a.B < b.B + sameColor) &&
                   (a.A > b.A - sameColor && a.A < b.A + sameColor);
        }

        /// <summary>
        /// The getter recomputes the text and overwrites the backing field on every read. It
        /// returns the inactive text unless the filter is active and FilterType is 0. Then it
        /// returns the no-selection text, or the active prefix plus the count, such as "… 3" for
        /// three items.
        /// </summary>
        public string FilterSummary
        {
            get
            {
                string summary = env.GetLanguageString("Andon" + "_FILTER_INACTIVE:sv-SE|Filtrera på Andon...|en-EN|Filter Andon reasons...", true); // "Filtrera på Andon...";

                if (FilterIsActive && FilterType == 0)
                {
                    if (FilteredAndonReasonItems.Count < 1) // No selection
                    {
                        summary = env.GetLanguageString("Andon" + "_FILTER_NONE_SELECTED", true); // "No selction";
                    }
                    else
                    {
                        summary = env.GetLanguageString("Andon" + "_FILTER_ACTIVE:sv-SE|Filtrerade Andon:|en-EN|Filtered Andons:", true) + " " + FilteredAndonReasonItems.Count().ToString();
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
                    this.NotifyPropertyChangedGUI(() => FilterSummary);
                }
            }
        }

        /// <summary>
        /// The descent stops at the first selected node, so a selected parent stands for its whole
        /// subtree. The recursion follows Children, not AllChildren.
        /// </summary>
        public List<AndonTree> GetTopmostSelectedNodes(AndonTree tree)
        {
            List<AndonTree> allAncestors = new List<AndonTree>();
            if (tree.Selected == true)
            { allAncestors.Add(tree); }
            else {
                if (tree.Children != null)
                {
                    foreach (AndonTree child in tree.Children)
                    {
                        allAncestors.AddRange(GetTopmostSelectedNodes(child));
                    }
                }
            }
            // Uses default equality, which removes repeats of the same node object reached through
            // more than one path.
            return allAncestors.Distinct().ToList();
        }

        /// <summary>
        /// Joins the names of the topmost selected nodes, sorted by name, with ", ". For example, B
        /// and A give "A, B". A null schedule gives an empty string.
        /// </summary>
        public string FilteredAndonReasonsString
        {
            get
            {
                string reasonString = "";
                bool commaDone = false;
                if (AndonReasonSchedule != null)
                {
                foreach (var reason in CommonSelectedAncestors.OrderBy(x => x.Name))
                {
                    if (commaDone)
                    {
                        reasonString += ", " + reason.Name;
                    }
                    else
                    {
                        reasonString = reason.Name;
                        commaDone = true;
                    }
                }
                }
                return reasonString;
            }
            set { }
        }
        public List<AndonTree> CommonSelectedAncestors
        {
            get
            {
                List<AndonTree> allAncestors = new List<AndonTree>();
                // Collects the topmost selected nodes under every schedule root. AndonTreeComparer
                // then collapses nodes that stand for the same reason under different roots.
                foreach (AndonTree child in AndonReasonSchedule)
                {
                    allAncestors.AddRange(GetTopmostSelectedNodes(child));
                }
                return allAncestors.Distinct(new AndonTreeComparer()).ToList();
            }
            set { }
        }

        public bool HasChanges
        {
            // True when the reason selection or the station filter differs from the snapshot taken
            // by ApplyFilter.
            get { return lastExecutionSettingString != _AndonReasonSelections || (lastStationFilterSetting != SavedStationFilter); }
            set { }
        }

        public bool CanExecute
        {
            // Like HasChanges, but also true whenever the filter is inactive, so the filter can be
            // applied even with unchanged settings.
            get { return lastExecutionSettingString != _AndonReasonSelections || (lastStationFilterSetting != SavedStationFilter) || !FilterIsActive; }
            set { }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand ApplyAndonFilterChanges { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand ClearAndonFilter { get; set; }
    }
}
