/*
 * Adds to the partial filter view model a nested enum whose two values name kinds of rework
 * filter.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReworkReasonFilterViewModel : FilterViewModelBase
    {
        public enum ReworkFilterType
        {
            ReworkReasonSchedule,
            ReworkCategories
        }
    }
}
