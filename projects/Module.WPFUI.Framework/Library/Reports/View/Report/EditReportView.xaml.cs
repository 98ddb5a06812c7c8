/*
 * Code-behind for a WPF view that loads its XAML, focuses the main grid on mouse down, and exposes
 * its data context through the view interface.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ALNEVIO.RSProduction.Framework.UI.View;

using System.Windows.Input;
using ALNEVIO.RSProduction.Framework.UI.Controls;

namespace Library.Reports.View.Report
{
    public partial class EditReportView : UserControl, IEditReportView, IView
    {
        public EditReportView()
        {
            this.InitializeComponent();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MainGrid.Focus();
        }

        /// <summary>
        /// Routes IView's DataContext to the control's own DataContext, which the XAML bindings
        /// read.
        /// </summary>
        object IView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
