/*
 * Code-behind for a user control whose layout comes entirely from XAML; its only logic forwards
 * IView.DataContext to the control's data context.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    using ALNEVIO.RSProduction.Framework.UI.View;
    using System.Windows.Controls;

    public interface ICollapsibleDimensionFilterView : IView { }

    public partial class CollapsibleDimensionFilterView : UserControl, ICollapsibleDimensionFilterView
    {
        public CollapsibleDimensionFilterView()
        {
            // Must run before the control is used, because the named elements and bindings exist
            // only after the markup is loaded.
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
