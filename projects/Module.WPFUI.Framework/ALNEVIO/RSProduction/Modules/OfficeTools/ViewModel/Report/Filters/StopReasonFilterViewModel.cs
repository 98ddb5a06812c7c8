/*
 * Saves and restores the stop-reason filter as colon-separated ID strings.
 * CalculateStopReasonSettings writes either selected category IDs or filtered stop-reason IDs into
 * the shared fields. The FilterSetting setters store those strings back and, while IsLoading,
 * reapply them through loadSettings. LoadStopReasonAndCategories rebuilds the StopTree schedule
 * from the model and then calls loadSettings, so strings stored before the tree existed take
 * effect at that point.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Windows.Controls;
using DataRepositoryShared;
using Telerik.Windows.Data;
using System.Windows.Threading;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopReasonFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Only one of the two strings is filled; the other stays empty. Example: with
        /// CategoriesSaved and categories A and B selected, the category string becomes ":A:B" and
        /// the reason string stays "".
        /// </summary>
        private void CalculateStopReasonSettings()
        {
            _stopReasonSelections = "";
            _stopCategorySelections = "";

            if(CategoriesSaved)
            {
                foreach(var cat in InterruptReasonCategories)
                {
                    if (cat.Selected == true)
                        _stopCategorySelections += ":" + cat.Base.ID;
                }
            }
            else
            {
                foreach (var b in _filteredStopReasonItems)
                {
                    _stopReasonSelections += ":" + b.ID;
                }
            }
        }

        [FilterSetting]
        public string StopCategorySelections
        {
            get
            {
                return _stopCategorySelections;
            }
            set
            {
                _stopCategorySelections = value;
                // loadSettings does nothing until StopReasonSchedule has entries, so a value set
                // before the tree is built is only stored.
                if (IsLoading && !string.IsNullOrWhiteSpace(_stopCategorySelections))
                    loadSettings();
            }
        }

        [FilterSetting]
        public string StopReasonSelections
        {
            get
            {
                return _stopReasonSelections;
            }
            set
            {
                _stopReasonSelections = value;
                if (IsLoading && !string.IsNullOrWhiteSpace(_stopReasonSelections))
                    loadSettings();
            }
        }

        [FilterSetting]
        public bool FilterIsActive
        {
            get
            {
                return _filterIsActive;
            }
            set
            {
                if (_filterIsActive != value)
                {
                    _filterIsActive = value;
                    // Notification fires only on a real change and goes through dispatcherHelper.
                    dispatcherHelper.Invoke(() => NotifyPropertyChangedGUI(() => FilterIsActive));
                }
            }
        }

        /// <summary>
        /// Reason IDs take precedence over category IDs. When both are blank the filter is cleared
        /// with ClearFilter(true). Nothing happens at all while the schedule is null or empty.
        /// </summary>
        void loadSettings()
        {
            if(StopReasonSchedule != null && StopReasonSchedule.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(_stopReasonSelections))
                {
                    ClearFilter();

                    // RemoveEmptyEntries drops the empty piece before the leading colon, so ":A:B"
                    // yields "A" and "B".
                    var sr = _stopReasonSelections.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var s in sr)
                    {
                        Guid lStopReasonID;
                        // Pieces that are not GUIDs are skipped without error.
                        if (Guid.TryParse(s, out lStopReasonID))
                        {
                            // Every root is searched, so a reason found under several roots is
                            // selected in each of them.
                            foreach (var b in StopReasonSchedule)
                            {
                                StopTree stopTree = b.AllChildren.FirstOrDefault(x => x.BackendInstance != null && x.BackendInstance.ID == lStopReasonID);
                                if(stopTree != null)
                                {
                                    stopTree.SetNoneEscalatingSelectState(true, null, false);
                                    AddOrRemoveReasonFilter(stopTree, true);
                                }
                            }
                        }
                    }
                    // The applied string is remembered as the last execution setting only when the
                    // filter is active.
                    if (FilterIsActive)
                    {
                        lastExecutionSettingString = _stopReasonSelections;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(_stopCategorySelections))
                {
                    ClearFilter();

                    var sr = _stopCategorySelections.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var s in sr)
                    {
                        Guid lStopReasonCategoryID;
                        if (Guid.TryParse(s, out lStopReasonCategoryID))
                        {
                            // IDs with no matching category in the model are skipped.
                            var target = env.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSInterruptReasonCategory, true).FirstOrDefault(x => x.ID == lStopReasonCategoryID);
                            if (target != null)
                            {
                                foreach (var b in _allStopReasons)
                                {
                                    // Only reasons whose Selected is exactly false are added, so a
                                    // reason shared by two listed categories is added once.
                                    if(b.Selected == false && b.BackendInstance != null && ((dynamic)b.BackendInstance).InterruptReasonCategories.Contains(target))
                                    {
                                        b.SetNoneEscalatingSelectState(true, null, false);
                                        AddOrRemoveReasonFilter(b, true);
                                    }
                                }

                            }
                        }
                    }
                    if (FilterIsActive)
                    {
                        lastExecutionSettingString = _stopCategorySelections;
                    }
                }
                else
                {
                    ClearFilter(true);
                }

                // Stations are reloaded after any of the three branches.
                if (HasStations)
                {
                    LoadStations();
                }
            }

        }


        /// <summary>
        /// Order matters here. Categories are fetched first, then the schedule trees are built and
        /// orphaned reasons gathered. loadSettings runs last so that stored selections are applied
        /// to the new nodes.
        /// </summary>
        public  void LoadStopReasonAndCategories()
        {
            FetchAllInterruptCategoriesWithStopReasons();

            _allStopReasons = new List<StopTree>();
            Dictionary<Guid, StopTree> allStopReasonScheduledTree = new Dictionary<Guid, StopTree>();

            var allStopReasonsScheduled = ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterViewModelBase.model.GetItems(RSEntityTypes.RSStopReasonSchedule, true);
            StopReasonSchedule = new List<StopTree>();
            foreach (dynamic i in allStopReasonsScheduled)
            {
                // An item whose ID is already a key in the dictionary shared with
                // BuildScheduleBranch is not processed again.
                if (!allStopReasonScheduledTree.ContainsKey(i.ID))
                {
                    if (!HasStopReason(i))
                    {
                        continue;
                    }
                    // Only schedules without a parent become roots in StopReasonSchedule.
                    if (i.StopReasonScheduleParent == null)
                    {
                        var scheduleTree = BuildScheduleBranch(allStopReasonScheduledTree, i);
                        StopReasonSchedule.Add(scheduleTree);

                    }
                }
            }

            FetchOrphanedStopReasons();

            loadSettings();
        }


        public StopTree UncategorizedStopReason { get; set; }
        public StopTree MicroStopReason { get; set; }

        [FilterSetting]
        public bool ShowMicroStops
        {
            // Reads false when the node is missing or its Selected is null.
            get => MicroStopReason != null ? MicroStopReason.Selected ?? false : false;
            set
            {
                // The value is kept in microsaved even when the node does not exist yet.
                microsaved = value;
                if (MicroStopReason != null)
                    MicroStopReason.Selected = microsaved;
            }
        }

        [FilterSetting]
        public bool ShowUncategorizedStops
        {
            // Reads false when the node is missing or its Selected is null.
            get => UncategorizedStopReason != null ? UncategorizedStopReason.Selected ?? false : false;
            set
            {
                // The value is kept in uncatsaved even when the node does not exist yet.
                uncatsaved = value;
                if (UncategorizedStopReason != null)
                    UncategorizedStopReason.Selected = uncatsaved;
            }
        }
    }
}
