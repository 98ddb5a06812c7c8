/*
 * Code-behind for IIntervalTimeFilterView; the constructor only runs InitializeComponent to load
 * its markup.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class IntervalTimeFilterView : UserControl, IIntervalTimeFilterView
    {
        public IntervalTimeFilterView()
        {
            this.InitializeComponent();
        }
    }
}
