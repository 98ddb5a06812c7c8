/*
 * Builds the rework reason filter's list of interrupt reason categories, keeping only categories
 * that hold at least one rework reason, then sorts it by sort order descending and caption. A
 * recursive helper tells whether a rework schedule, or any schedule reachable through its
 * children, carries rework reasons.
 */
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Collections.Generic;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.GUIControls.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReworkReasonFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Returns true at the first schedule found with a non-empty ReworkReasons collection,
        /// searching depth first.
        /// </summary>
        private bool HasReworkReasonRecursive(dynamic ReworkSchedule, List<Guid> checkedSchedules)
        {
            if(ReworkSchedule.ReworkReasons != null && ReworkSchedule.ReworkReasons.Count > 0)
            {
                return true;
            }

            // Recorded before visiting children, so a child that links back to this schedule is
            // skipped and cycles end.
            checkedSchedules.Add(ReworkSchedule.ID);
            foreach(var child in ReworkSchedule.ReworkReasonScheduleChilds)
            {
                if(!checkedSchedules.Contains(child.ID) && HasReworkReasonRecursive(child, checkedSchedules))
                {
                    return true;
                }
            }

            return false;
        }

        private void FetchAllInterruptCategoriesWithReworkReasons()
        {
            // Replaced on each call, so any earlier Selected states are discarded.
            InterruptReasonCategories = new List<CategoryState>();
            foreach (dynamic category in model.GetItems(RSEntityTypes.RSInterruptReasonCategory, true))
            {
                if ((category.InterruptReasons as IEnumerable<IRSProxyItem>).Count(x => x.EntityTypeID == RSEntityTypes.RSReworkReason) > 0)
                {
                    var c = new CategoryState
                    {
                        ControllingFilter = this,
                        Selected = false,
                        Base = category
                    };
                    InterruptReasonCategories.Add(c);
                }
            }

            // Example: SortOrder 5 comes before 2, and categories with equal SortOrder fall back
            // to caption order.
            var sortedCategories = InterruptReasonCategories.OrderByDescending(x => ((dynamic)x.Base).SortOrder).ThenBy(x => x.Base.Caption).ToList();
            
            // Refilling the existing list keeps the same list instance instead of assigning a new
            // one.
            InterruptReasonCategories.Clear();
            InterruptReasonCategories.AddRange(sortedCategories);
        }
    }
}
