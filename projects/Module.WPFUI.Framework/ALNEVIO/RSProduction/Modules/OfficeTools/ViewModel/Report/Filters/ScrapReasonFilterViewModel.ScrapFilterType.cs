/*
 * Declares a two-value enum nested in the partial ScrapReasonFilterViewModel class, naming the
 * available scrap filter types.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ScrapReasonFilterViewModel : ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.FilterViewModelBase
    {
        public enum ScrapFilterType
        {
            ScrapReasonSchedule,
            ScrapCategories
        }
    }
}
