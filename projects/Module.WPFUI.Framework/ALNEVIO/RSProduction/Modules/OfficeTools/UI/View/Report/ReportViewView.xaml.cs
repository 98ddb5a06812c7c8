/*
 * Code-behind for a report viewer control. It only loads its XAML-defined content; all other
 * behaviour comes from markup and binding.
 */
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report
{
    public partial class ReportViewView : UserControl, IReportViewView
    {
        public ReportViewView()
        {
            InitializeComponent();
        }
    }
}
