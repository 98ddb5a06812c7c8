/*
 * Groups a dynamic view setting's field, reference and page settings into the lists the details
 * view binds to, and handles the save and delete commands. The save actions validate first, run
 * the Save command, then close, and one of them opens a new item of the same entity type. Deleting
 * opens a confirmation popup. Its close callback soft-deletes the item, or reopens the popup until
 * the user either confirms or cancels.
 */
using CefSharp;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        private void LoadViewSetting(dynamic ViewSetting)
        {
            // Existing collections are cleared, not replaced, so any holder of the current
            // instance sees the reload.
            if (CategorizedFields != null)
            { CategorizedFields.Clear(); }
            else
            { CategorizedFields = new Dictionary<string, List<object>>(); }
            // Field settings without a FieldDefinition are dropped, and each tab keeps ascending
            // SortNumber order.
            foreach (dynamic item in ((RSReferenceCollectionBase)ViewSetting.FieldSettings).Where(x => ((dynamic)x).FieldDefinition != null).OrderBy(x => ((dynamic)x).SortNumber).ToList())
            {
                string tab = item.Tab;
                // Null and empty tab names share the "1General" bucket, so Tab values null and ""
                // end up in one list.
                if (string.IsNullOrEmpty(tab))
                { tab = "1General"; }
                if (!CategorizedFields.ContainsKey(tab))
                { CategorizedFields.Add(tab, new List<object>()); }
                CategorizedFields[tab].Add(item);
            }

            if (CustomReferences != null)
            { CustomReferences.Clear(); }
            else
            { CustomReferences = new List<object>(); }
            foreach (dynamic item in ((RSReferenceCollectionBase)ViewSetting.ReferenceSettings).Where(x => ((dynamic)x).ReferenceDefinition != null).OrderBy(x => ((dynamic)x).Sortnumber).ToList())
            {
                CustomReferences.Add(item);
            }

            if (Pages != null)
            { Pages.Clear(); }
            else
            { Pages = new List<object>(); }
            foreach (dynamic item in ((RSReferenceCollectionBase)ViewSetting.PageSettings).Where(x => ((dynamic)x).Page != null).OrderBy(x => ((dynamic)x).Sortnumber).ToList())
            {
                Pages.Add(item);
            }
        }

        private void SaveNewAndCloseAction()
        {
            if (!this.ValidateFields())
            { return; }
            // A validation failure returns early, so nothing is saved and the window stays open.
            this.Save.Execute(null);
            this.CloseWindow();
        }

        private void SaveAndCreateAction()
        {
            if (!this.ValidateFields())
            { return; }
            this.Save.Execute(null);
            this.CloseWindow();
            // The entity type is read from _currentItem after the window closes.
            this.CreateNewItem(this._currentItem.EntityTypeID);
        }

        private void DeleteAction()
        {
            try
            {
                // Failures are logged and not rethrown; OnClosed runs when the popup closes.
                this._windowController.ShowDeleteEntityPopup(this._currentItem, this.OnClosed);
            }
            catch (Exception ex)
            {
                this._container.Resolve<ILog>().UnhandledException(ex, "DeleteAction");
            }
        }

        private void OnClosed(object sender, WindowClosedEventArgs e)
        {
            // A null DialogResult means no button decided the dialog, so nothing happens.
            if (e.DialogResult.HasValue)
            {
                // This assumes the sender is a RadWindow holding a RadConfirm whose UserControl is
                // bound to a DeleteEntityPopupItem.
                if (e.DialogResult.Value && ((Modules.OfficeTools.Controllers.WindowController.DeleteEntityPopupItem)((UserControl)((RadConfirm)((RadWindow)sender).Content).Content).DataContext).Confirm)
                {
                    // An item that is still new is neither disabled nor saved, and the window
                    // stays open.
                    if (!this._currentItem.IsNew)
                    {
                        // This is a soft delete: the entity is flagged Disabled and saved, not
                        // removed.
                        this._currentItem.Disabled = true;
                        this._environment.Model.Save(this._currentItem);
                        this.CloseWindow();
                    }
                }
                else
                {
                    // OK without Confirm shows an alert and reopens the popup; Cancel does
                    // nothing.
                    if (e.DialogResult.Value)
                    {
                        RadWindow.Alert(this._environment.GetLanguageString("DELETE_POPUP_ALERT_NO_CONFIRMATION", true));
                        this._windowController.ShowDeleteEntityPopup(this._currentItem, this.OnClosed);
                    }
                }
            }
        }
    }
}
