/*
 * Code-behind for a user control that only loads its XAML; this code adds no behavior or
 * properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSOEEGraph : UserControl
    {
        public RSOEEGraph()
        {
            InitializeComponent();
            
        }
    }
}
