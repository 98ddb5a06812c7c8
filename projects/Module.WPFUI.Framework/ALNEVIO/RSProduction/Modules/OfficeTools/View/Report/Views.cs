// The view interface the report module registers the report save page under.
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report
{
    public interface IReportSavePageView : IView
    {
    }
}
