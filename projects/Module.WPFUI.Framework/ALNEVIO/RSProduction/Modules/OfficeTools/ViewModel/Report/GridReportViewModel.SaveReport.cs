/*
 * Saves a report view together with its menu entry. It names the report after the menu caption,
 * and adds the menu under the reports main menu if it is not there yet. It sets the menu template
 * from the save filters through GetMenuTemplate, then saves the page, menu and report in one call.
 * It then runs a resolved save page's save-existing command. For a new report, it finally switches
 * this view model to the saved items.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class GridReportViewModel : ViewModelBase, IGridReportViewModel
    {
        private void SaveReport(IRSProxyItem reportItem, IRSProxyItem reportMenu)
        {
            ((dynamic)reportItem).Name = reportMenu.Caption;
            //Save the report menu if it was created, refresh the module menu to view it in the menu as well:
            dynamic mainMenu = _environment.Model.GetItem(RSInstances.ReportsMainMenu);
            // The Contains check keeps a menu that is saved again from being added to the main
            // menu twice.
            if (!mainMenu.ChildMenus.Contains(reportMenu))
            {
                mainMenu.ChildMenus.Add(reportMenu);
            }
            ((dynamic)reportMenu).Template = GetMenuTemplate(GetSaveFilters());
            // The menu's page, the menu and the report go to the model in one Save call, in this
            // order.
            List<IRSProxyItem> itemstoadd = new List<IRSProxyItem>();
            itemstoadd.Add(((dynamic)reportMenu).Page);
            itemstoadd.Add(reportMenu);
            itemstoadd.Add(reportItem);
            _environment.Model.Save(itemstoadd);

            var saveviewmodel = _container.Resolve<ReportSavePageViewModel>(new ParameterOverride("reportTemplate", ReportTemplateItem),
                                                                             new ParameterOverride("filters", _filters),
                                                                             new ParameterOverride("baseReportView", reportItem));
            // The save-existing command runs only when CanExecute with a null parameter allows it.
            if (saveviewmodel.SaveExisting.CanExecute(null))
                saveviewmodel.SaveExisting.Execute(null);

            //Update current report on the viewmodel
            if (CurrentReportIsNew)
            {
                _reportItem = reportItem;
                this.reportMenu = reportMenu;
                this.BackendInstance = reportItem;
                dynamic mainwindow = ((dynamic)((IOfficeToolsModule)_container.Resolve<IOfficeToolsModule>()).MainViewModel).ActiveWindow;
                mainwindow.SelectedTab.Header = reportMenu.Caption;
                // Raising the change lets bindings re-read CurrentReportIsNew after the saved
                // items were swapped in.
                NotifyPropertyChanged("CurrentReportIsNew");
            }
        }

        private string GetMenuTemplate(List<FilterViewModelBase> filters)
        {
            var reportTree = filters.Where(x => x is ReportCollectionTreeViewModel).FirstOrDefault() as ReportCollectionTreeViewModel;
            if (reportTree != null)
            {
                // The return inside the loop means only the first collection's caption is used.
                // With no collections, the result falls through to an empty string.
                foreach (var item in ((dynamic)reportTree.CurrentReport).ReportCollections)
                {
                    return PrefixStringLanguageConverter.Convert(item.Caption, "MENU");
                }
            }
            else
            {
                // Without a collection tree filter, the template item's text is used, or an empty
                // string when it is null.
                if (ReportTemplateItem != null)
                    return ReportTemplateItem.ToString();
            }
            return "";
        }
    }
}
