/*
 * Declares a grid report view model that hands out its list of filters.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public interface IGridReportViewModel : IViewModelBase
    {
        IList<IFilterViewModel> GetFilters();
    }
}
