using Library.Reports;

namespace Client
{
    public partial class App
    {
        /// <summary>
        /// The report module (part 011) registers the reports in the client's container, where the
        /// office tools (their view model service, from their child container) resolve the report
        /// view models, and itself as the IReportModule that the office tools module hands its
        /// window controller.
        /// </summary>
        partial void InitializeReports()
        {
            new ReportModule(Container).Initialize();
        }
    }
}
