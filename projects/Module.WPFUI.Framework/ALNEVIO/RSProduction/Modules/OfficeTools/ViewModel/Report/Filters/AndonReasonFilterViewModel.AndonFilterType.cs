/*
 * Declares a nested enum whose two values choose the kind of Andon filter.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class AndonReasonFilterViewModel : FilterViewModelBase
    {
        public enum AndonFilterType
        {
            /// <summary>
            /// Being first, this member equals zero and is the enum's default.
            /// </summary>
            AndonReasonSchedule, 
            AndonCategories
        }
    }
}
