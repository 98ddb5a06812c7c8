/*
 * Builds the stop reason filter's list of interrupt reason categories. It keeps only categories
 * whose interrupt reasons include at least one stop reason, wraps each in an unselected
 * CategoryState bound to this filter, and orders them by descending SortOrder, then by caption. A
 * recursive helper tests whether a stop schedule, or any schedule reachable through its children,
 * carries stop reasons.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class StopReasonFilterViewModel : FilterViewModelBase
    {
        public List<CategoryState> InterruptReasonCategories { get; set; }

		#region Methods

        /// <summary>
        /// Depth-first search that returns true at the first schedule with a non-empty StopReasons
        /// collection; checkedSchedules records visited IDs so shared or cyclic children are not
        /// walked twice.
        /// </summary>
        private bool HasStopReasonRecursive(dynamic stopSchedule, List<Guid> checkedSchedules)
        {
            if (stopSchedule.StopReasons != null && stopSchedule.StopReasons.Count > 0)
            {
                return true;
            }
            else
            {
                // The ID is recorded before descending, so a child that links back to this
                // schedule is skipped.
                checkedSchedules.Add(stopSchedule.ID);

                foreach (var stopScheduleChild in stopSchedule.StopReasonScheduleChilds)
                {
                    if (!checkedSchedules.Contains(stopScheduleChild.ID))
                    {
                        if (HasStopReasonRecursive(stopScheduleChild, checkedSchedules))
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        ///     Fetches all interrupt reason categories that contain stop reasons.
        /// </summary>
        private void FetchAllInterruptCategoriesWithStopReasons()
        {
            var stopTreeToReOrder = new Dictionary<CategoryState, List<StopTree>>();
            // A new list is made on each call, so earlier CategoryState objects and their Selected
            // flags are dropped.
            this.InterruptReasonCategories = new List<CategoryState>();
            foreach (dynamic dynCategory in model.GetItems(DataRepositoryShared.RSEntityTypes.RSInterruptReasonCategory, true))
            {
                // Only reasons whose entity type is a stop reason are counted; categories holding
                // none of them are skipped.
                if ((dynCategory.InterruptReasons as IEnumerable<IRSProxyItem>).Count(x => x.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSStopReason) > 0)
                {
                    CategoryState categoryState = new CategoryState() { ControllingFilter = this, Selected = false, Base = dynCategory };
                    this.InterruptReasonCategories.Add(categoryState);
                }
            }

            // For example, SortOrder 5 comes before 2, and two categories with SortOrder 2 are
            // ordered by caption.
            var sortedCategories = this.InterruptReasonCategories
                .OrderByDescending(x => ((dynamic)x.Base).SortOrder)
                .ThenBy(x => x.Base.Caption)
                .ToList();

            // The sorted copy is written back into the same list instance rather than replacing
            // the property.
            this.InterruptReasonCategories.Clear();
            this.InterruptReasonCategories.AddRange(sortedCategories);
        }

        #endregion
    }
}
