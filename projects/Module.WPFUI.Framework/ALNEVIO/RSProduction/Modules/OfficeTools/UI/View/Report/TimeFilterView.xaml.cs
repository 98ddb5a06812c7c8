/*
 * Report control behind ITimeFilterView; construction only loads its XAML.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report
{
    public partial class TimeFilterView : UserControl, ITimeFilterView
    {
        public TimeFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the control's own DataContext, the source for the markup's bindings.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
