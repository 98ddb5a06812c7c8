/*
 * Code-behind for a user control that serves as the report save page view through
 * IReportSavePageView and IView; its constructor only loads the XAML layout.
 */
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report
{
    public partial class ReportSavePageView : UserControl, IReportSavePageView, IView
    {
        public ReportSavePageView()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
