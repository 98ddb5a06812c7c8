/*
 * Loads the control's markup and exposes its DataContext through the explicit IView.DataContext,
 * so a view model handed over through ITimerTriggerFilterView becomes what the XAML binds to.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public partial class TimerTriggerFilterView : UserControl, ITimerTriggerFilterView
    {
        public TimerTriggerFilterView()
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
