/*
 * Code-behind for a WPF user control that loads its markup on construction and exposes its data
 * context through the IView interface.
 */
using ALNEVIO.RSProduction.Modules.OfficeTools.JALVOLIA.ViewModel;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.JALVOLIA.View
{
    public partial class QualityReportReportView : UserControl, IQualityReportReportView, IView
    {
        public QualityReportReportView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Forwards to the WPF DataContext, so setting it through IView rebinds the markup.
        /// </summary>
        object IView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
