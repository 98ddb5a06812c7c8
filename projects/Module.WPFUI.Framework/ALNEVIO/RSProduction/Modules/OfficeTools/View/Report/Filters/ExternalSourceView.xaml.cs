/*
 * Code-behind for the external source filter view, which only loads its XAML-defined layout in the
 * constructor.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class ExternalSourceView : UserControl, IExternalSourceView
    {
        public ExternalSourceView()
        {
            InitializeComponent();
        }
    }
}
