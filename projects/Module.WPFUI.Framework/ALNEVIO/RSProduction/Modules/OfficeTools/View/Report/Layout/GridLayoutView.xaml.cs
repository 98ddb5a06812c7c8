/*
 * Code-behind for a user control that loads its XAML layout and exposes its data context through
 * IView. When its layout root changes size it asks the bound grid layout view model to recompute
 * cell content, which keeps the cells in step with the space available.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout
{
    public interface IGridLayoutView : IView
    {
    }

    public partial class GridLayoutView : UserControl, IGridLayoutView
    {
        public GridLayoutView()
        {
            InitializeComponent();
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The type check skips the refresh when the data context is null or another type; e.g.
            // a resize before a GridLayoutViewModel is assigned does nothing.
            if (DataContext is ViewModel.Report.Layout.GridLayoutViewModel)
            {
                (DataContext as ViewModel.Report.Layout.GridLayoutViewModel).UpdateCellContent();
            }
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        private void CellLayoutButt_LostMouseCapture(object sender, MouseEventArgs e)
        {

        }
    }
}
