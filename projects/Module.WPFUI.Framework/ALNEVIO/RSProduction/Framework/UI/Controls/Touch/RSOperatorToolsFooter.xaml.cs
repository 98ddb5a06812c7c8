/*
 * Code-behind for a footer control that only loads its XAML markup and declares no properties or
 * handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Runtime.CompilerServices;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSOperatorToolsFooter : UserControl
    {
        public RSOperatorToolsFooter()
        {
            InitializeComponent();
        }

    }
}
