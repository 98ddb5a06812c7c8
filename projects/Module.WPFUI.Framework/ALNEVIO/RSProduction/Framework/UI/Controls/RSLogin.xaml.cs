/*
 * Initialises a user control whose content is defined entirely by its markup.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSLogin : UserControl
    {
        public RSLogin()
        {
            InitializeComponent();
        }
    }
}
