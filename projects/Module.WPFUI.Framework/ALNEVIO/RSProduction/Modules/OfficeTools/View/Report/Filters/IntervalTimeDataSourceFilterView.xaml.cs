/*
 * Code-behind for IIntervalTimeDataSourceFilterView; the constructor does nothing beyond loading
 * the XAML markup.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class IntervalTimeDataSourceFilterView : UserControl, IIntervalTimeDataSourceFilterView
    {
        public IntervalTimeDataSourceFilterView()
        {
            this.InitializeComponent();
        }
    }
}
