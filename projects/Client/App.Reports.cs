using ALNEVIO.RSProduction.Framework;
using Library.Reports;
using Microsoft.Practices.Unity;

namespace Client
{
    public partial class App
    {
        /// <summary>
        /// The report module (part 011) in a child container, as the server client starts it: the
        /// office tools module finds it as IReportModule and hands it its window controller.
        /// </summary>
        partial void InitializeReports()
        {
            var reports = new ReportModule(Container.CreateChildContainer());
            reports.Initialize();
            Container.RegisterInstance<IReportModule>(reports);
        }
    }
}
