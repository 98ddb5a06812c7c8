using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class GridReportViewModel : ViewModelBase, IGridReportViewModel
    {
        /// <summary>
        /// The report's filters, in the order they were loaded.
        /// </summary>
        public IList<IFilterViewModel> GetFilters()
        {
            return Filters.Cast<IFilterViewModel>().ToList();
        }
    }
}
