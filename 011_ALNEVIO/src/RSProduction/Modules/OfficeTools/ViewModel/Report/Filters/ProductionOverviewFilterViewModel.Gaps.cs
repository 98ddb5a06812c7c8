namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        protected override void ApplyFilter() { }
    }
}
