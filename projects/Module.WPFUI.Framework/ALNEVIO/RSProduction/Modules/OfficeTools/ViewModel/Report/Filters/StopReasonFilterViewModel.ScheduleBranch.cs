/*
 * Turns a dynamic schedule object graph into a StopTree hierarchy for the stop-reason filter.
 * BuildScheduleBranch recurses through child schedules and keeps one node per ID in the BuiltTree
 * dictionary, so a schedule or reason reached from several parents becomes a single node with
 * several parentItems. Stop reasons become leaf nodes and are also recorded in _allStopReasons
 * and, for each matching category, in _categoryIndex.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;
using System;
using System.Windows.Media;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopReasonFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// The schedule's ID must not already be a key in BuiltTree, because Add throws on a
        /// duplicate key; the recursive call below only happens after a ContainsKey check.
        /// </summary>
        private StopTree BuildScheduleBranch(Dictionary<Guid, StopTree> BuiltTree, dynamic schedule)
        {
            StopTree item = new StopTree()
                {                    
                    ControllingFilter = this,
                    Name = schedule.Name,
                    BackendInstance = schedule,
                    AllChildren = new List<StopTree>(),
                    Color = schedule.Color
                };
            // The node is registered before its children are visited, so a child list that leads
            // back to this schedule finds it in BuiltTree and reuses it instead of recursing
            // again.
            BuiltTree.Add(schedule.ID, item);

            if (schedule.StopReasonScheduleChilds != null)
            {
                foreach (var child in schedule.StopReasonScheduleChilds)
                {
                    // A child schedule that HasStopReason rejects is left out entirely and is not
                    // stored in BuiltTree.
                    if (HasStopReason(child))
                    {
                        if (!BuiltTree.ContainsKey(child.ID))
                        {
                            StopTree newChild = BuildScheduleBranch(BuiltTree, child);
                            newChild.parentItems.Add(item);
                            item.Children.Add(newChild);
                            // AllChildren holds every descendant, merged here without duplicates;
                            // the child node itself joins AllChildren at the end, together with
                            // the other direct children.
                            item.AllChildren.AddRange(newChild.AllChildren.Where(x => !item.AllChildren.Contains(x)).ToList());
                        }
                        else
                        {
                            // A child already built under another parent is shared, and this
                            // parent is linked to it only once.
                            if (! (BuiltTree[child.ID] as StopTree).parentItems.Contains(item))
                            {
                                (BuiltTree[child.ID] as StopTree).parentItems.Add(item);
                            }
                            item.Children.Add(BuiltTree[child.ID]);
                            item.AllChildren.AddRange((BuiltTree[child.ID] as StopTree).AllChildren.Where(x => !item.AllChildren.Contains(x)).ToList());
                        }
                    }
                }
            }
            if (schedule.StopReasons != null)
            {
                foreach (dynamic reason in schedule.StopReasons)
                {
                    StopTree ExsistItem = null;
                    // A reason listed under several schedules is created once and then reused.
                    if (BuiltTree.ContainsKey(reason.ID))
                    {
                        ExsistItem = BuiltTree[reason.ID];
                    }


                    if (ExsistItem == null)
                    {
                         ExsistItem = new StopTree()
                        {
                            Color = reason.Color,
                            ControllingFilter = this,
                            Name = reason.Name,
                            BackendInstance = reason
                        };
                        BuiltTree.Add(reason.ID, ExsistItem);
                    }

                    item.Children.Add(ExsistItem);
                    if (!ExsistItem.parentItems.Contains(item))
                    {
                        ExsistItem.parentItems.Add(item);
                    }
                    if (!_allStopReasons.Contains(ExsistItem))
                    {
                        _allStopReasons.Add(ExsistItem);
                    }
                    foreach (var category in reason.InterruptReasonCategories)
                    {
                        // A category is matched to a CategoryState by its Base; a category with no
                        // match is ignored.
                        CategoryState Found = InterruptReasonCategories.FirstOrDefault(x => x.Base == category);
                        if (Found != null)
                        {
                            if (!_categoryIndex.ContainsKey(Found))
                            {
                                _categoryIndex.Add(Found, new List<StopTree>());
                            }

                            if (!_categoryIndex[Found].Contains(ExsistItem))
                            {
                                _categoryIndex[Found].Add(ExsistItem);
                            }
                        }
                    }
                }
            }
            // Adds the direct children, schedules and reasons alike, skipping entries already
            // merged. Example: schedule A with child schedule B holding reason R gets AllChildren
            // {R, B}.
            item.AllChildren.AddRange(item.Children.Where(x => !item.AllChildren.Contains(x)).ToList());
            return item;
        }
    }
}
