/*
 * Decides which filters to persist and saves or disables a report and its menu entry. The
 * edit-menu callbacks both route through SaveChanges, which branches on the menu's Disabled and
 * IsNew flags. SaveCurrentReport picks between save-as and saving in place.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{

    public partial class GridReportViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IGridReportViewModel, ALNEVIO.RSProduction.Framework.UI.ViewModel.IViewModelBase
    {
        private List<FilterViewModelBase> GetSaveFilters()
        {
            List<FilterViewModelBase> result = new List<FilterViewModelBase>();
            foreach (FilterViewModelBase filter in _filters)
            {

                bool filterIsDirty = filter.IsDirty;
                // A filter is kept if it is dirty or if the current report item's filter settings
                // already point to its backend instance; with no report item, only dirty filters
                // are kept.
                if (!(filterIsDirty || (_reportItem != null && ((IEnumerable<dynamic>)_reportItem.FilterSettings).Any(s => filter.BackendInstance == s.ReportFilter)))) {
                    continue;
                }

                result.Add(filter);
            }
            return result;
        }
        private void SaveChanges(IRSProxyItem reportMenu, IRSProxyItem reportItem)
        {
            // A disabled menu disables and saves the report item; the open tab is closed only when
            // the menu already existed.
            if (reportMenu.Disabled)
            {
                reportItem.Disabled = true;
                _environment.Model.Save(reportItem);
                if (!reportMenu.IsNew)
                {
                    // ActiveWindow is reached through dynamic, so TabbedWindowManager and
                    // SelectedTab are resolved only at runtime.
                    var mainVm = ((dynamic)_container.Resolve<IOfficeToolsModule>().MainViewModel).ActiveWindow;
                    mainVm.TabbedWindowManager.CloseTab(mainVm.SelectedTab);
                }
            }
            else
            {
                if (reportMenu.IsNew)
                {
                    // A new, enabled menu is itself disabled and saved, and the report is not
                    // saved on this path.
                    reportMenu.Disabled = true;
                    _environment.Model.Save(reportMenu);
                }
                else
                {
                    SaveReport(reportItem, reportMenu);
                }
            }
        }             
        private void EditMenuCallbackNew()
        {
            SaveChanges(newMenu, newReport);
        }
        private void EditMenuCallback()
        {
            SaveChanges(reportMenu, BackendInstance);

        }

        public void SaveCurrentReport()
        {
            // A new report has no stored instance to overwrite, so it goes through SavePageAs.
            if (CurrentReportIsNew) { 
                SavePageAs();
            }
            else
                SaveReport(BackendInstance, reportMenu);
        }
    }
}
