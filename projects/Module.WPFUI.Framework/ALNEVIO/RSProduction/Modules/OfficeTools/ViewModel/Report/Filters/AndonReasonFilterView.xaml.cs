/*
 * Builds this filter's list of interrupt reason categories that hold Andon reasons, and checks
 * whether a schedule folder tree holds any Andon reason.
 * FetchAllInterruptCategoriesWithAndonReasons rebuilds InterruptReasonCategories from the model
 * each time it runs, wrapping each match in an unselected CategoryState and then sorting the list.
 * HasAndonReasonRecursive searches depth-first and shares one visited-ID list across its recursive
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Documents.DocumentStructures;
using ALNEVIO.RSProduction.Framework.Data.Model;

using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters {
    public partial class AndonReasonFilterViewModel : FilterViewModelBase
    {


        /// <summary>
        /// Returns true as soon as this node or any unvisited descendant has a non-empty
        /// AndonReasons; checkedSchedules must be the same list across calls, so a subfolder
        /// reached twice is searched once.
        /// </summary>
        private bool HasAndonReasonRecursive(dynamic AndonSchedule, List<Guid> checkedSchedules)
        {

            bool Result = false;

            if ((AndonSchedule.AndonReasons == null) == false)
            {
                if (AndonSchedule.AndonReasons.Count > 0)
                {
                    return true;
                }
            }

            // Marking this ID before recursing stops a folder that reappears below itself from
            // being searched again.
            checkedSchedules.Add(AndonSchedule.ID);

            foreach (dynamic item in AndonSchedule.SubFolders)
            {
                if (checkedSchedules.Contains(item.ID)==false)
                {
                    if (HasAndonReasonRecursive(item, checkedSchedules) == true)
                    {
                        return true;
                    }

                }
            }

            return Result;
        }

        private void FetchAllInterruptCategoriesWithAndonReasons()
        {
            Dictionary<CategoryState, List<AndonTree>> CategoryStateMapping = new Dictionary<CategoryState, List<AndonTree>>();

            this.InterruptReasonCategories = new List<CategoryState>();

            foreach (dynamic InterruptEntity in model.GetItems(DataRepositoryShared.RSEntityTypes.RSInterruptReasonCategory, true))
            {

                // A category is kept only if at least one of its InterruptReasons has the Andon
                // reason entity type.
                if ((InterruptEntity.InterruptReasons as IEnumerable<IRSProxyItem>).Where(x => (x.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSAndonReason)).Count() > 0)
                {
                    {
                        CategoryState Zero = new CategoryState()
                        {
                            ControllingFilter = this,
                            Selected = false,
                            Base = InterruptEntity
                        };
                        this.InterruptReasonCategories.Add(Zero);
                    }
                }
            }

            // Higher SortOrder comes first, with ties broken by Caption: SortOrder 5 'B', 2 'A', 5
            // 'A' ends as 5 'A', 5 'B', 2 'A'.
            List<CategoryState> OrderedList = this.InterruptReasonCategories.OrderByDescending(x => (x.Base as dynamic).SortOrder).ThenBy(x => x.Base.Caption).ToList();

            // Refilling rather than reassigning keeps the same list object in
            // InterruptReasonCategories.
            this.InterruptReasonCategories.Clear();
            this.InterruptReasonCategories.AddRange(OrderedList);
        }
    }
}
