/*
 * Builds a page for the most recently saved view and a menu item that opens it, then saves both
 * and hangs the menu item under the chosen parent menu. When user limits are on, the selected
 * users are attached to the menu item, and the popup closes at the end.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using DataRepositoryShared;
using Library.DataProxy.Model;
using Library.GUIControls.Controls;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class ReportSavePageViewModel : ViewModelBase
    {
        private void CreateMenuEntryAction()
        {
            // Both a parent menu and a saved view are needed; without either the method does
            // nothing and gives no message.
            if (SelectedParentMenu != null && _lastSavedView != null)
            {

                dynamic newMenuEntry = _model.CreateNew(RSEntityTypes.RSPage);
                newMenuEntry.PageType = 11;
                // The page refers to the saved view by its ID as text.
                newMenuEntry.URL = _lastSavedView.ID.ToString();
                if (!string.IsNullOrEmpty(NewPageName))
                    newMenuEntry.Name = NewPageName;
                else
                    newMenuEntry.Name = "Report" + DateTime.Now;

                dynamic newPart = _model.CreateNew(RSEntityTypes.RSMenuItem);
              
                newPart.Page = newMenuEntry;
                newPart.Name = new RSLocalizedString() { Value = _lastSavedView.Name };
                if (CurrentPart != null)
                {
                    newPart.Parts.Add(CurrentPart);
                    newMenuEntry.Parts.Add(CurrentPart);
                }
                
                List<IRSProxyItem> newReport = new List<IRSProxyItem>();
               
                newReport.Add(newMenuEntry);
                newReport.Add(newPart);
                // The page and menu item are saved together before users and the parent link are
                // added; those later changes are saved separately.
                _model.Save(newReport);
                
                if (UserLimits == true)
                {
                    // Users are attached only when at least one is selected; otherwise the menu
                    // item keeps no user list.
                    if (Users.Where(x => x.Selected).Count() > 0)
                    {
                        foreach (var item in Users.Where(x => x.Selected))
                        {
                            newPart.Users.Add(item.User);
                        }
                        _model.SaveChangesOnItem(newPart);
                    }
                }
                SelectedParentMenu.ChildMenus.Add(newPart);
                // The parent is saved after the child is added, so the new item is stored under
                // it.
                _model.SaveChangesOnItem(SelectedParentMenu);
              
                if (PopupService != null)
                    PopupService.CloseWindow();
                
            }
            

        }

    }
}
