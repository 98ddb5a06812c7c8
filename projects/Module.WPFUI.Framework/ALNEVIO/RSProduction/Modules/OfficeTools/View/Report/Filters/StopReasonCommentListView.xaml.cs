using System;
using System.Linq;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class StopReasonCommentListView : UserControl, IStopReasonCommentListView
    {
        public StopReasonCommentListView()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The grid's selected rows become the filter's selection (a new list, not the grid's
        /// own collection), which runs the filter.
        /// </summary>
        private void Comments_SelectionChanged(object sender, EventArgs e)
        {
            if (DataContext is StopReasonCommentListViewModel)
            {
                (DataContext as StopReasonCommentListViewModel).SelectedItems = (sender as RadGridView).SelectedItems.OfType<ReportDataItem>().ToList();
            }
        }
    }
}
