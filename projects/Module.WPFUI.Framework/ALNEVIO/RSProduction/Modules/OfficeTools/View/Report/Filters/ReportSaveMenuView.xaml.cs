/*
 * Loads the markup in the constructor and maps IView.DataContext onto the control's DataContext,
 * so whatever view model the interface receives becomes the bindings' source.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class ReportSaveMenuView : UserControl, IReportSaveMenuView
    {
        public ReportSaveMenuView()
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
