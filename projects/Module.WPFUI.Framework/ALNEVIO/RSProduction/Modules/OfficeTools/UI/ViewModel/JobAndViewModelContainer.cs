/*
 * Pairs a report job object with the grid report view model built for it and a print count.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class JobAndViewModelContainer
    {
        public object ReportJob { get; set; }
        public OfficeTools.ViewModel.Report.GridReportViewModel ViewModel { get; set; }
        public int TimesPrinted { get; set; }
    }
}
