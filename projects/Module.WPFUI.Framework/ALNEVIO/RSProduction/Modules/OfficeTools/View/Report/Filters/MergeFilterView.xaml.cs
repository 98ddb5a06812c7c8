/*
 * Code-behind for the IMergeFilterView user control; the constructor only loads the XAML markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for MergeFilterView.xaml
    /// </summary>
    public partial class MergeFilterView : UserControl, IMergeFilterView
    {
        public MergeFilterView()
        {
            this.InitializeComponent();
        }
    }
}
