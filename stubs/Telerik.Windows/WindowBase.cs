// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): WindowBase, the window type the
// tabbed window manager takes a reference window as.
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class WindowBase : Window
    {
    }
}
