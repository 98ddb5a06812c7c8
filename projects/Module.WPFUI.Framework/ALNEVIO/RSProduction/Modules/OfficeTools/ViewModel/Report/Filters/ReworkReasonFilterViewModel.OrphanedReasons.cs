/*
 * Collects rework reasons that belong to no schedule and groups them under one extra root node
 * appended to ReworkReasonSchedule. Each orphaned reason becomes a child of that root, is added to
 * _allReworkReasons, and is indexed in _categoryIndex under every matching category.
 * HasReworkReason starts the recursive schedule check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReworkReasonFilterViewModel : FilterViewModelBase
    {
        private void FetchOrphanedReworkReasons()
        {
            // Only items whose dynamic ReworkReasonSchedule property is null are kept.
            var orphanedReworkReasons = model.GetItems(DataRepositoryShared.RSEntityTypes.RSReworkReason, true).Where(x => ((dynamic)x).ReworkReasonSchedule == null).ToList();

            // The root has no BackendInstance, so it stands for no stored schedule.
            var orphanedReworkSchedule = new ReworkTree()
            {
                BackendInstance = null,
                Color = Color.FromArgb(255, 0, 0, 0),
                ControllingFilter = this,
                Name = env.GetLanguageString("ORPHANED_Rework_REASONS", false),
                Children = new List<ReworkTree>(),
            };

            // With no orphans the root is still added, with an empty child list.
            if (orphanedReworkReasons.Count > 0)
            {
                foreach (var item in orphanedReworkReasons)
                {
                    var treeItem = new ReworkTree()
                    {
                        Color = ((dynamic)item).Color,
                        ControllingFilter = this,
                        Name = item.Caption,
                        BackendInstance = item,
                        parentItems = new List<ReworkTree>() { orphanedReworkSchedule }
                    };

                    orphanedReworkSchedule.Children.Add(treeItem);
                    _allReworkReasons.Add(treeItem);

                    // Categories with no match in InterruptReasonCategories (compared by Base) are
                    // skipped.
                    foreach (var category in ((dynamic)item).InterruptReasonCategories)
                    {
                        var currentCat = InterruptReasonCategories.FirstOrDefault(x => x.Base == category);

                        if (currentCat != null)
                        {
                            if (!_categoryIndex.ContainsKey(currentCat))
                                _categoryIndex.Add(currentCat, new List<ReworkTree>());
                            // The Contains check keeps a reason from appearing twice under one
                            // category if it lists that category more than once.
                            if (!_categoryIndex[currentCat].Contains(treeItem))
                                _categoryIndex[currentCat].Add(treeItem);
                        }
                    }
                }
            }

            // AllChildren equals Children here because the orphan root has only one level.
            orphanedReworkSchedule.AllChildren = new List<ReworkTree>();
            orphanedReworkSchedule.AllChildren.AddRange(orphanedReworkSchedule.Children);

            ReworkReasonSchedule.Add(orphanedReworkSchedule);
        }
        private bool HasReworkReason(dynamic ReworkSchedule)
        {
            var visitedReworkReasons = new List<Guid>();
            // Each call starts the recursion with a new, empty list of visited Guids.
            return HasReworkReasonRecursive(ReworkSchedule, visitedReworkReasons);
        }
    }
}
