/*
 * Declares a simple XAML report view model: a settable child view, items and title, and read-only
 * model and view content.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface ISimpleXamlReportViewModel : IViewModelBase
    {
        UserControl ChildView { get; set; }
        ObservableCollection<IRSProxyItem> Items { get; set; }
        object Model { get; }
        string Title { get; set; }
        UserControl ViewContent { get; }
    }
}
