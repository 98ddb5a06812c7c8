/*
 * Code-behind for a user control that only loads its XAML markup and does not implement IView.
 */
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class FilterDebugView : UserControl
    {
        public FilterDebugView()
        {
            InitializeComponent();
        }
    }
}
