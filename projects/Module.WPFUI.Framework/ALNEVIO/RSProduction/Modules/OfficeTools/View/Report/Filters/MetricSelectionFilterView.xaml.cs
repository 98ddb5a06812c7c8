/*
 * Loads the control's markup and gives Grid elements hover and press feedback through opacity. A
 * grid rests at 0.10, rises to 0.20 while the pointer is over it, and reaches 0.30 while the left
 * button is held. Releasing the button returns it to 0.10, not 0.20, even with the pointer still
 * inside. Leaving also resets it to 0.10. The handlers are wired from the markup and treat the
 * sender as a Grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for MetricSelectionFilterView.xaml
    /// </summary>
    public partial class MetricSelectionFilterView : UserControl, IMetricSelectionFilterView
    {
        public MetricSelectionFilterView()
        {
            this.InitializeComponent();
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Grid).Opacity = 0.20f;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Grid).Opacity = 0.10f;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Grid).Opacity = 0.30f;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Grid).Opacity = 0.10f;
        }
    }
}
