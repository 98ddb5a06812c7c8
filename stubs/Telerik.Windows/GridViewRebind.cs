// Stand-in for Telerik UI for WPF's RadGridView (Telerik.Windows.Controls): Rebind, which the
// client's reports call after changing the grid's rows.
namespace Telerik.Windows.Controls
{
    public partial class RadGridView
    {
        /// <summary>Reads the rows of the items source again.</summary>
        public void Rebind()
        {
            Items.Refresh();
        }
    }
}
