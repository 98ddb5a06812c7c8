using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class ReworkReasonFilterView : UserControl, IReworkReasonFilterView
    {
        public ReworkReasonFilterView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// A station or station group was checked or unchecked (its binding has already set its
        /// state): the filter takes it into its station list.
        /// </summary>
        private void Station_Click(object sender, RoutedEventArgs e)
        {
            var station = (sender as FrameworkElement).DataContext as SelectableProxyItemTree;
            if (station != null && DataContext is ReworkReasonFilterViewModel)
            {
                (DataContext as ReworkReasonFilterViewModel).StationSelected(station);
            }
        }
    }
}
