/*
 * Declares a report filter: a named object with a WPF position that takes report data items in and
 * exposes them filtered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// Unlike IExternalSourceViewModel, this does not extend IViewModelBase.
    /// </summary>
    public interface IFilterViewModel
    {
        Point Position { get; set; }
        String Name { get; }

        IEnumerable<ReportDataItem> Source { get; set; }

        /// <summary>
        /// FilteredSource has only a getter, next to the settable Source.
        /// </summary>
        IEnumerable<ReportDataItem> FilteredSource { get; }
    }
}
