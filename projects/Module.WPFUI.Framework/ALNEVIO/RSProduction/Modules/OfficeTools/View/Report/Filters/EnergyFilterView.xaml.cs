/*
 * Code-behind for the IEnergyFilterView user control; the constructor only loads the XAML markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for EnergyFilterView.xaml
    /// </summary>
    public partial class EnergyFilterView : UserControl, IEnergyFilterView
    {
        public EnergyFilterView()
        {
            this.InitializeComponent();
        }
    }
}
