/*
 * Code-behind for a touch user control. The constructor only loads the markup through
 * InitializeComponent, and there is no further logic.
 */
namespace Library.GUIControls.Controls.Touch
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OfficeToolsProducingUnitMenu.xaml
    /// </summary>
    public partial class OfficeToolsProducingUnitMenu : UserControl
    {
        public OfficeToolsProducingUnitMenu()
        {
            this.InitializeComponent();
        }
    }
}
