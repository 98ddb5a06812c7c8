/*
 * Code-behind for IEventFilterView; the constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class EventFilterView : UserControl, IEventFilterView
    {
        public EventFilterView()
        {
            this.InitializeComponent();
        }
    }
}
