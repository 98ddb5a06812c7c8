/*
 * Builds a synthetic "orphaned" branch of the stop-reason filter tree from stop reasons that
 * belong to no schedule, and starts the recursive stop-reason check for a schedule. The orphan
 * root has no backend instance and holds two synthetic children for uncategorized and micro stops,
 * followed by one child per orphaned stop reason. Each node is registered in _allStopReasons,
 * orphan reasons are also indexed per matching category state, and the finished root is appended
 * to StopReasonSchedule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopReasonFilterViewModel : FilterViewModelBase
    {
        private void FetchOrphanedStopReasons()
        {
            // Keeps only stop reasons whose StopReasonSchedule collection is empty; members are
            // read through dynamic, so a missing property fails at runtime.
            var orphanedProx = model.GetItems(DataRepositoryShared.RSEntityTypes.RSStopReason, true).Where(x => ((dynamic)x).StopReasonSchedule.Count == 0).ToList();
            StopTree orphans = new StopTree();
            orphans.BackendInstance = null;
            orphans.Color = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
            orphans.ControllingFilter = this;
            orphans.Name = env.GetLanguageString("ORPHANED_STOP_REASONS");
            orphans.Children = new List<StopTree>();

            StopTree Uncategorized = new StopTree();
            Uncategorized.Color = System.Windows.Media.Colors.Red;
            Uncategorized.ControllingFilter = this;
            Uncategorized.IsUncategorizedStop = true;
            Uncategorized.Name = env.GetLanguageString("OT_REPORT_STOPFILTER_UNCATEGORIZED_STOPS");
            Uncategorized.parentItems = new List<StopTree>();
            Uncategorized.parentItems.Add(orphans);
            // The synthetic node is kept in UncategorizedStopReason, and its selection is restored
            // from the saved uncatsaved flag.
            UncategorizedStopReason = Uncategorized;
            orphans.Children.Add(Uncategorized);
            _allStopReasons.Add(Uncategorized);
            UncategorizedStopReason.Selected = uncatsaved;

            StopTree Micro = new StopTree();
            Micro.Color = System.Windows.Media.Colors.LightGray;
            Micro.ControllingFilter = this;
            // Micro stops are flagged as uncategorized as well as micro, so both flags are true on
            // this node.
            Micro.IsUncategorizedStop = true;
            Micro.IsMicroStop = true;
            Micro.Name = env.GetLanguageString("OT_REPORT_STOPFILTER_MICRO_STOPS");
            Micro.parentItems = new List<StopTree>();
            MicroStopReason = Micro;
            Micro.parentItems.Add(orphans);
            _allStopReasons.Add(Micro);
            // Restores the micro-stop selection from microsaved after the node is registered.
            MicroStopReason.Selected = microsaved;
            orphans.Children.Add(Micro);

            if (orphanedProx.Count > 0)
            {
                foreach (var stopitem in orphanedProx)
                {
                    StopTree addition = new StopTree();
                    // The backend color is cast straight to a media Color, so a value of another
                    // type throws here.
                    addition.Color = (Color)((dynamic)stopitem).Color;
                    addition.ControllingFilter = this;
                    addition.IsUncategorizedStop = false;
                    addition.IsMicroStop = false;
                    addition.Name = stopitem.Caption;
                    addition.BackendInstance = stopitem;
                    addition.parentItems = new List<StopTree>();
                    addition.parentItems.Add(orphans);
                    orphans.Children.Add(addition);
                    _allStopReasons.Add(addition);

                    foreach (var category in ((dynamic)stopitem).InterruptReasonCategories)
                    {
                        // Backend categories with no matching entry in InterruptReasonCategories
                        // are skipped and leave the reason unindexed.
                        var cstate = InterruptReasonCategories.FirstOrDefault(x => x.Base == category);
                        if (cstate != null)
                        {
                            // The category list is created on first use, and the Contains check
                            // stops the same node from being indexed twice under one category.
                            if (!_categoryIndex.ContainsKey(cstate))
                            {
                                _categoryIndex.Add(cstate, new List<StopTree>());
                            }
                            if (!_categoryIndex[cstate].Contains(addition))
                            {
                                _categoryIndex[cstate].Add(addition);
                            }
                        }
                    }
                }
            }
            // Runs after every child is added, so AllChildren is a separate copy holding the two
            // synthetic nodes plus every orphan.
            orphans.AllChildren = new System.Collections.Generic.List<StopTree>();
            orphans.AllChildren.AddRange(orphans.Children);
            StopReasonSchedule.Add(orphans);
        }

        private bool HasStopReason(dynamic stopSchedule)
        {
            // A new list per call means no GUIDs collected during one check carry over into the
            // next.
            List<Guid> usedguids = new List<Guid>();
            return HasStopReasonRecursive(stopSchedule, usedguids);
        }
    }
}
