/*
 * Loads the control's XAML and exposes its WPF DataContext through the explicit IView.DataContext,
 * so a view model assigned via IScrappedUnitsFilterView becomes the source of the bindings.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class ScrappedUnitsFilterView : UserControl, IScrappedUnitsFilterView
    {
        public ScrappedUnitsFilterView()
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
