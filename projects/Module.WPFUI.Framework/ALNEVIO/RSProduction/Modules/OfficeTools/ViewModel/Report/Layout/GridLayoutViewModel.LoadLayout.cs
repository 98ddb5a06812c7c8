using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public partial class GridLayoutViewModel : ViewModelBase, ILayout, IPrintObjectContentProvider
    {
        /// <summary>
        /// Applies a saved layout to this cell and places the given report items in its cells, as
        /// BuildLayoutFromSettings does for one settings node. An empty settings string applies nothing.
        /// </summary>
        public bool LoadLayout(string settings, List<ReportItemViewModelBase> items)
        {
            if (string.IsNullOrEmpty(settings))
                return false;

            ParseSettings(settings);
            BuildCells(new List<GridLayoutViewModel>(), items.OfType<FilterViewModelBase>().ToList());
            RefreshFromTheTop();
            return true;
        }
    }
}
