/*
 * Code-behind that builds the control from its XAML and routes IView.DataContext to the WPF
 * DataContext, so a view model handed over through the interface feeds the markup.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class ReportTemplateFilterView : UserControl, IReportTemplateFilterView
    {
        public ReportTemplateFilterView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
