/*
 * Builds the filter's list of interrupt reason categories that hold at least one scrap reason,
 * sorted for display, and offers a recursive check of whether a scrap schedule or any child
 * reachable from it has scrap reasons. Both work on dynamic model items, so member names are
 * resolved at run time.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{

    public partial class ScrapReasonFilterViewModel : FilterViewModelBase
    {

        private bool HasScrapReasonRecursive(dynamic scrapSchedule, List<Guid> checkedSchedules)
        {
            if ((scrapSchedule.ScrapReasons != null) && (scrapSchedule.ScrapReasons.Count > 0))
                return true;

            // The ID is recorded before the children are visited, so a cycle back to this schedule
            // is skipped instead of recursing forever.
            checkedSchedules.Add(scrapSchedule.ID);

            foreach (var child in scrapSchedule.ScrapReasonScheduleChilds)
            {
                if (!checkedSchedules.Contains(child.ID) && HasScrapReasonRecursive(child, checkedSchedules))
                    return true;
            }

            return false;
        }

        private void FetchAllInterruptCategoriesWithScrapReasons()
        {
            InterruptReasonCategories = new List<CategoryState>();
            
            foreach (dynamic scrapcat in model.GetItems(RSEntityTypes.RSInterruptReasonCategory, true))
            {
                if( (scrapcat.InterruptReasons as IEnumerable<IRSProxyItem>).Count(x => x.EntityTypeID == RSEntityTypes.RSScrapReason)>0)
                {
                    InterruptReasonCategories.Add(
                        new CategoryState()
                        {
                            ControllingFilter = this,
                            Selected = false,
                            Base = scrapcat
                        });
                }
            }

            // Highest SortOrder comes first, and ties are ordered by ascending caption.
            List<CategoryState> list = InterruptReasonCategories.OrderByDescending(x => ((dynamic)x.Base).SortOrder).ThenBy(x => x.Base.Caption).ToList();

            // The sorted items are copied back into the same list instance, so any holder of that
            // reference sees the new order.
            InterruptReasonCategories.Clear();
            InterruptReasonCategories.AddRange(list);
        }
    }
}
