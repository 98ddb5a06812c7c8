using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class TabbedMainWindow : RadTabbedWindow, ITabbedMainWindow
    {
        public TabbedMainWindow()
        {
            InitializeComponent();
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// A pinned tab restored at start is added without its view model; the manager builds it
        /// once the tab is first selected.
        /// </summary>
        private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != sender)
            {
                return;
            }

            var tab = ((TabControl)sender).SelectedItem as Tab;
            var windowModel = DataContext as TabbedWindowModel;
            if (tab != null && tab.IsShallow && windowModel != null && windowModel.TabbedWindowManager != null)
            {
                windowModel.TabbedWindowManager.ResolveShallowTab(tab);
            }
        }
    }
}
