/*
 * Builds a group node for scrap reasons, archived ones included, that belong to no schedule, and
 * appends it to ScrapReasonSchedule. Each orphaned reason becomes a child ScrapTree linked back to
 * the group, is added to _allScrapReasons, and is indexed in _categoryIndex under each of its
 * matching categories. HasScrapReason starts a recursive check with a fresh Guid list.
 */
using Common.Interfaces;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ScrapReasonFilterViewModel : FilterViewModelBase
    {
        private void FetchOrphanedScrapReasons()
        {
            // A reason counts as orphaned when its ScrapReasonSchedule collection is empty; the
            // dynamic access throws at runtime if an item lacks that member.
            var schedWithOrphans = model.GetItems(RSEntityTypes.RSScrapReason, true).Where(x => ((dynamic)x).ScrapReasonSchedule.Count == 0).ToList(); // passing in true will include archived items

            // The group has no BackendInstance and is opaque black; it is added even when there
            // are no orphans, leaving an empty group.
            ScrapTree sw = new ScrapTree ()
            {
                BackendInstance = null,
                Color = Color.FromArgb(255, 0, 0, 0),
                ControllingFilter = this,
                Name = env.GetLanguageString("ORPHANED_SCRAP_REASONS", false),
                Children = new List<ScrapTree>()
            };

            if (schedWithOrphans.Count>0)
            { 
                foreach (IRSProxyItem sched in schedWithOrphans)
                {
                    ScrapTree toAdd = new ScrapTree()
                    {
                        Color=((dynamic)sched).Color,
                        ControllingFilter = this,
                        Name = sched.Caption,
                        BackendInstance = sched,
                        parentItems = new List<ScrapTree>()
                    };

                    toAdd.parentItems.Add(sw);
                    sw.Children.Add(toAdd);

                    _allScrapReasons.Add(toAdd);
                    foreach (dynamic category in ((dynamic)sched).InterruptReasonCategories)
                    {
                        // Categories with no matching CategoryState are skipped.
                        CategoryState cat = InterruptReasonCategories.Where(x => x.Base == category).FirstOrDefault();
                        if (cat == null)
                        {
                            continue;
                        }

                        if (!_categoryIndex.ContainsKey(cat))
                        {
                            _categoryIndex.Add(cat, new List<ScrapTree>());
                        }

                        // The Contains check keeps a reason listed once per category, even if the
                        // same category appears twice.
                        if (!_categoryIndex[cat].Contains(toAdd))
                            _categoryIndex[cat].Add(toAdd);
                    }
                }
            }
            

            // AllChildren gets its own list holding the direct children, since the group is one
            // level deep.
            sw.AllChildren = new List<ScrapTree>();
            sw.AllChildren.AddRange(sw.Children);
            ScrapReasonSchedule.Add(sw);
        }

        private bool HasScrapReason(dynamic scrapSchedule)
        {
            List<Guid> guids = new List<Guid>();
            // A new list per call keeps no Guids carried over between checks.
            return HasScrapReasonRecursive(scrapSchedule, guids);
        }
    }
}
