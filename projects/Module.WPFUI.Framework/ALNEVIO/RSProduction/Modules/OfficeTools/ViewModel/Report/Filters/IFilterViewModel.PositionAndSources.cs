/*
 * Defines what a report filter view model exposes: a position, a name, input report items and
 * filtered output.
 */
using System.Windows;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public interface IFilterViewModel
    {
        Point Position { get; set; }
        string Name { get; }
        IEnumerable<ReportDataItem> Source { get; set; }
        /// <summary>
        /// Get-only, so callers can read the filtered items but not assign them.
        /// </summary>
        IEnumerable<ReportDataItem> FilteredSource { get; }
    }
}
