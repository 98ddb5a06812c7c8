/*
 * RSWindow derives from the Telerik RadWindow, and its empty constructor adds no behavior of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSWindow : RadWindow
    {
        public RSWindow()
        {
        }
    }
}
