/*
 * Code-behind for a user control that only loads its XAML layout and adds no behaviour of its own.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSPage : UserControl
    {
        public RSPage()
        {
            InitializeComponent();
        }
    }
}
