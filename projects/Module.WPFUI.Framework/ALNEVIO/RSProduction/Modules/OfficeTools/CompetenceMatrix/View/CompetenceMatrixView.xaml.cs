/*
 * Code-behind for a competence matrix user control that starts its zoom slider at 1 and passes the
 * IView data context through to the WPF DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.CompetenceMatrix.View
{
	/// <summary>
	/// Interaction logic for CompetenceMatrixView.xaml
	/// </summary>
	public partial class CompetenceMatrixView : UserControl, ICompetenceMatrixView
    {
		public CompetenceMatrixView()
		{
			InitializeComponent();
            ZoomSlider.Value = 1;
        }

        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Explicit implementation, so a context set through IView feeds the XAML bindings.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
