/*
 * Code-behind for a user control whose constructor only loads its markup.
 */
namespace Library.GUIControls.Controls
{
    using System.Windows.Controls;

    public partial class LoadControl : UserControl
    {
        public LoadControl()
        {
            this.InitializeComponent();
        }
    }
}
