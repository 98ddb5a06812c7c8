/*
 * Builds a display-only tree node that groups Andon reasons assigned to no folder, and files each
 * of them under the interrupt reason categories it matches. The finished root is appended to
 * AndonReasonSchedule, and each child is also added to _allAndonReasons. HasAndonReason starts a
 * recursive schedule check with an empty visited list.
 */
using GalaSoft.MvvmLight.Messaging;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class AndonReasonFilterViewModel : FilterViewModelBase
    {
        private void FetchOrphanedAndonReasons()
        {
            // A reason counts as orphaned when its AndonReasonsFolders collection is empty; these
            // members are read through dynamic, so a missing member fails only at runtime.
            var andonReasons = model.GetItems(DataRepositoryShared.RSEntityTypes.RSAndonReason, true).Where(x => ((dynamic)x).AndonReasonsFolders.Count == 0).ToList();
            // The root has no backend instance and an opaque black color, so it only groups its
            // children.
            AndonTree root = new AndonTree();
            root.BackendInstance = null;
            root.Color = Color.FromArgb(255, 0, 0, 0);
            root.ControllingFilter = this;
            root.Name = env.GetLanguageString("ORPHANED_Andon_REASONS",false);
            root.Children = new List<AndonTree>();

            if (andonReasons.Count > 0)
            {
                foreach (var andonReason in andonReasons)
                {
                    // Each child keeps a back-reference to the root in parentItems.
                    AndonTree child = new AndonTree { Color = ((dynamic)andonReason).Color, ControllingFilter = this, Name = andonReason.Caption, BackendInstance = andonReason, parentItems = new List<AndonTree>() };
                    child.parentItems.Add(root);
                    root.Children.Add(child);
                    _allAndonReasons.Add(child);
                    foreach (var category in ((dynamic)andonReason).InterruptReasonCategories)
                    {
                        // Categories with no matching entry in InterruptReasonCategories are
                        // skipped.
                        var matchingCategory = InterruptReasonCategories.FirstOrDefault(x => x.Base == category);
                        if (matchingCategory != null)
                        {
                            if (!_categoryIndex.ContainsKey(matchingCategory))
                            {
                                _categoryIndex.Add(matchingCategory, new List<AndonTree>());
                            }
                            // This check keeps a child from appearing twice under one category
                            // when the reason lists that category more than once.
                            if (!_categoryIndex[matchingCategory].Contains(child))
                            {
                                _categoryIndex[matchingCategory].Add(child);
                            }
                        }
                    }
                }
            }
            root.AllChildren = new List<AndonTree>();
            root.AllChildren.AddRange(root.Children);
            // The root is added even when there are no orphans, leaving an empty group.
            AndonReasonSchedule.Add(root);
        }

        private bool HasAndonReason(dynamic AndonSchedule)
        {
            // A new list per call, so each top-level check starts with no schedules recorded as
            // visited.
            List<Guid> visitedSchedules = new List<Guid>();
            return HasAndonReasonRecursive(AndonSchedule, visitedSchedules);
        }
    }
}
