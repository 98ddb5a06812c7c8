/*
 * Report filter control for IFilterView whose layout comes from the XAML loaded at construction.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report
{
    public partial class FilterView : UserControl, IFilterView
    {
        public FilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The filter's view model, set through IView, becomes the DataContext its bindings read.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
