// The screen filter: building the filter chains of the chosen screen and running one cell's
// chains.
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using Library.Reports.Service;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ScreensViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Drops the chains of the previous screen and builds the new screen's shared interval,
        /// forms and dimension chains and each cell's report template chain.
        /// </summary>
        private void BuildFilters()
        {
            DisposeFilters();
            if (_screenInstance == null)
                return;
            cachedIntervalFilter = Build(TypeHelper.GetProperty(_screenInstance, "IntervalTemplate"));
            cachedFormsFilter = Build(TypeHelper.GetProperty(_screenInstance, "FormsTemplate"));
            cachedDimensionFilter = Build(TypeHelper.GetProperty(_screenInstance, "DimensionTemplate"));
            foreach (var cell in Cells)
            {
                var template = TypeHelper.GetProperty(cell, "ReportTemplate");
                if (template != null)
                    cachedFilters[cell.ID] = new List<List<FilterViewModelBase>> { Build(template) };
            }
        }

        private static List<FilterViewModelBase> Build(dynamic template)
        {
            return template == null ? new List<FilterViewModelBase>() : ReportService.BuildFilters(template);
        }

        /// <summary>
        /// The rows of the cell's chains run on the screen's rows; null when the cell has none.
        /// </summary>
        private List<ReportDataItem> ExecuteCell(dynamic cell, List<ReportDataItem> source)
        {
            List<List<FilterViewModelBase>> chains;
            if (!cachedFilters.TryGetValue((System.Guid)cell.ID, out chains))
                return null;
            return chains.SelectMany(x => x.RunFilters(source) ?? new List<ReportDataItem>()).ToList();
        }
    }
}
