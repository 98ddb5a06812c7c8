/*
 * Code-behind for the IIntervalMergerFilterView user control; construction only runs
 * InitializeComponent to build its XAML-defined content.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for IntervalMergerFilterView.xaml
    /// </summary>
    public partial class IntervalMergerFilterView : UserControl, IIntervalMergerFilterView
    {
        public IntervalMergerFilterView()
        {
            this.InitializeComponent();
        }
    }
}
