using System.ComponentModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// A saved report view shown on the diagram: its template's filters with the view's saved
    /// filter settings, and the page that saves the changed filters.
    /// </summary>
    public partial class ReportViewViewModel
    {
        public ReportViewViewModel(IUnityContainer container, IRSProxyItem item, IWindowController windowController)
            : base(container)
        {
            this.windowController = windowController;
            reportItem = item;
            LoadTemplate(reportItem.ReportTemplate);

            foreach (dynamic setting in reportItem.FilterSettings)
            {
                var filter = GraphSource.Items.FirstOrDefault(new FilterMatcher { setting = setting }.MatchesFilterSetting);
                if (filter != null)
                    filter.ParseSettings((string)setting.Settings, true);
            }
            foreach (var filter in GraphSource.Items)
                filter.PropertyChanged += Filter_PropertyChanged;

            SavePage = new RelayCommand(new PopupLauncher { Owner = this, container = container }.BuildAndShowPopup);
        }
    }
}
