/*
 * Turns a single report data item into one graph item.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public interface IGraphItemBuilder
    {
        GraphItem Build(ReportDataItem item);
    }
}
