/*
 * Turns a schedule and its nested child schedules into a graph of ReworkTree nodes for the rework
 * reason filter. BuildScheduleBranch calls itself depth-first on child schedules. One BuiltTree
 * dictionary is shared across all calls, so a schedule or reason reached by several paths gets a
 * single node with several parents. While building, each reason node is also recorded in
 * _allReworkReasons and in _categoryIndex under every matching filter category, so those fields
 * are filled as a side effect.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    using ALNEVIO.RSProduction.Framework.Data.Model;

    public partial class ReworkReasonFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Builds a branch of ReworkTree based on a given Schedule
        /// </summary>
        /// <param name="BuiltTree">Dictionary of reworkReasons</param>
        /// <param name="schedule">Schedule with ChildSchedule as dynamic object</param>
        /// <returns>A ReworkTree based on a ProcessStep Schedule</returns>
        private ReworkTree BuildScheduleBranch(Dictionary<Guid, ReworkTree> BuiltTree, dynamic schedule)
        {
            var ReworkTree = new ReworkTree() { ControllingFilter = this, Name = schedule.Name, BackendInstance = schedule, AllChildren = new List<ReworkTree>(), Color = schedule.Color };
            // The node is registered before descending, so a child that refers back to this
            // schedule finds it in BuiltTree and reuses it instead of recursing again;
            // Dictionary.Add throws if this schedule ID is already present.
            BuiltTree.Add(schedule.ID, ReworkTree);

            //If the schedule has any Child Schedules, run this method over the schedule in Question
            if (schedule.ReworkReasonScheduleChilds != null)
            {
                foreach (var item in schedule.ReworkReasonScheduleChilds)
                {
                    // Child schedules that fail HasReworkReason are skipped and get no node.
                    if (HasReworkReason(item))
                    {
                        if (!BuiltTree.ContainsKey(item.ID))
                        {
                            ReworkTree tree = this.BuildScheduleBranch(BuiltTree, item);

                            tree.parentItems.Add(ReworkTree);
                            ReworkTree.Children.Add(tree);
                            // AllChildren holds descendants rather than direct children. The
                            // child's own node is only added when this method finishes, so this
                            // line pulls in the child's descendants, skipping any already present.
                            ReworkTree.AllChildren.AddRange(tree.AllChildren.Where(x => !ReworkTree.AllChildren.Contains(x)).ToList());
                        }
                        else
                        {
                            // An already visited schedule is linked rather than rebuilt; if it is
                            // an ancestor still being built, its AllChildren may not be complete
                            // yet.
                            ReworkTree existingTree = BuiltTree[item.ID] as ReworkTree;

                            if (!existingTree.parentItems.Contains(ReworkTree))
                            {
                                existingTree.parentItems.Add(ReworkTree);
                            }

                            ReworkTree.Children.Add(existingTree);
                            ReworkTree.AllChildren.AddRange(existingTree.AllChildren.Where(x => !ReworkTree.AllChildren.Contains(x)).ToList());
                        }
                    }
                }
            }

            // Check if the current schedule has any reasons attached to it and add reasons that are not added already
            if (schedule.ReworkReasons != null)
            {
                foreach (var item in schedule.ReworkReasons)
                {
                    ReworkTree matchedTree = null;
                    if (BuiltTree.ContainsKey(item.ID))
                    {
                        matchedTree = BuiltTree[item.ID];
                    }

                    if (matchedTree == null)
                    {
                        matchedTree = new ReworkTree()
                        {
                            Color = item.Color,
                            ControllingFilter = this,
                            Name = item.Name,
                            BackendInstance = item,
                        };

                        BuiltTree.Add(item.ID, matchedTree);
                    }

                    // Children gets no duplicate check, unlike parentItems, so a reason listed
                    // twice on this schedule is added twice here.
                    ReworkTree.Children.Add(matchedTree);

                    if (!matchedTree.parentItems.Contains(ReworkTree))
                    {
                        matchedTree.parentItems.Add(ReworkTree);
                    }

                    // Every reason reached from any branch is collected once in _allReworkReasons.
                    if (!this._allReworkReasons.Contains(matchedTree))
                    {
                        this._allReworkReasons.Add(matchedTree);
                    }

                    // Category
                    foreach (var category in item.InterruptReasonCategories)
                    {
                        // Find matching category
                        var matchedCategory = this.InterruptReasonCategories.FirstOrDefault(x => x.Base == category);
                        // Categories with no matching entry in InterruptReasonCategories are
                        // ignored.
                        if (matchedCategory != null)
                        {
                            if (!this._categoryIndex.ContainsKey(matchedCategory))
                            {
                                // Each category's list is created the first time a reason of that
                                // category is seen.
                                this._categoryIndex.Add(matchedCategory, new List<ReworkReasonFilterViewModel.ReworkTree>());
                            }

                            if (!this._categoryIndex[matchedCategory].Contains(matchedTree))
                            {
                                this._categoryIndex[matchedCategory].Add(matchedTree);
                            }
                        }
                    }
                }


            }

            // Example: schedule A has child schedule B, and B holds reason r. B ends with
            // AllChildren = [r]. A takes r from B during the child loop, then gains B here, ending
            // as [r, B].
            ReworkTree.AllChildren.AddRange(ReworkTree.Children.Where(x => !ReworkTree.AllChildren.Contains(x)).ToList());

            return ReworkTree;
        }
    }
}
