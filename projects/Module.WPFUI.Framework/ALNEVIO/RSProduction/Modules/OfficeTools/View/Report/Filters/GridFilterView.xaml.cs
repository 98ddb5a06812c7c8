/*
 * Loads its XAML layout and, whenever the Telerik grid's selection changes, pushes the selected
 * rows into the bound GridFilterViewModel. ShowDebug always reports false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class GridFilterView : UserControl, IGridFilterView
    {
        public GridFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Grid's selection changed
        /// We want to keep track of selecteds items and set it back to the view model
        /// </summary>
        private void grdGridView_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {            
            // Each change replaces the view model's SelectedItems with a new list built by ToList,
            // so later grid selection changes don't alter a list the view model already holds;
            // nothing happens if another data context is bound.
            if (this.DataContext is GridFilterViewModel)
            {
                (this.DataContext as GridFilterViewModel).SelectedItems = (grdGridView.SelectedItems as ObservableCollection<object>).ToList();                              
            }
        }

        private void dataPager_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = DataContext as GridFilterViewModel;
        }

        public bool ShowDebug
        {
            get
            {
                return false;
            }
        }
    }
}
