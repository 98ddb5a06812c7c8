/*
 * Code-behind for the flatten-out-dimensions filter view; its constructor only loads the
 * XAML-defined layout and adds no behavior.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class FlattenOutDimensionsFilterView : UserControl, IFlattenOutDimensionsFilterView
    {
        public FlattenOutDimensionsFilterView()
        {
            InitializeComponent();
        }
    }
}
