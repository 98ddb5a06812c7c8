/*
 * Code-behind for the IOEEDataFilterView user control; the constructor only loads the XAML markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for OEEDataFilterView.xaml
    /// </summary>
    public partial class OEEDataFilterView : UserControl, IOEEDataFilterView
    {
        public OEEDataFilterView()
        {
            this.InitializeComponent();
        }
    }
}
