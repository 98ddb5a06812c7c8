/*
 * Code-behind for the IMatrixFilterView user control; the constructor only loads the XAML markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for MatrixFilterView.xaml
    /// </summary>
    public partial class MatrixFilterView : UserControl, IMatrixFilterView
    {
        public MatrixFilterView()
        {
            this.InitializeComponent();
        }
    }
}
