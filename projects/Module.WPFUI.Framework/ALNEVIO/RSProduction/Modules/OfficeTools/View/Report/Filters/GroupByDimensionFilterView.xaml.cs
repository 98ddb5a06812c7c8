/*
 * Code-behind for the group-by-dimension filter view; it loads its XAML layout and exposes
 * ShowDebug, which is hard-coded to return false whatever the control's state.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class GroupByDimensionFilterView : UserControl, IGroupByDimensionFilterView
    {
        public GroupByDimensionFilterView()
        {
            InitializeComponent();
        }

        public bool ShowDebug
        {
            get
            {
                return false;
            }
        }
    }
}
