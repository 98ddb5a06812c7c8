using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    /// <summary>The scheduling view's small content in its thumbnail.</summary>
    public partial class SchedulingThumbnailView : UserControl
    {
        public SchedulingThumbnailView()
        {
            InitializeComponent();
        }
    }
}
