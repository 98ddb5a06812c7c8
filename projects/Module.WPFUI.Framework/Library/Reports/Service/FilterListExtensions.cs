// Runs a built filter chain (ReportService.BuildFilters) on rows, as the screens do with their
// shared interval, forms and dimension chains.
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace Library.Reports.Service
{
    public static class FilterListExtensions
    {
        /// <summary>
        /// The chain's output for the rows (none given: an empty input); null when the chain has
        /// no source or destination filter.
        /// </summary>
        public static List<ReportDataItem> RunFilters(this List<FilterViewModelBase> filters, List<ReportDataItem> input = null)
        {
            return ReportService.RunFilters(filters, input);
        }
    }
}
