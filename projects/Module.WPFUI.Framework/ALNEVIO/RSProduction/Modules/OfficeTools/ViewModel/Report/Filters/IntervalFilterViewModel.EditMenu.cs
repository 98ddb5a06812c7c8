/*
 * Builds the edit, copy, paste and delete entries of the interval filter's context menu from the
 * current selection, and opens an edit popup for a chosen item. EditAndDeleteMenu appends four
 * top-level entries, all disabled at first, then enables them from SelectedSlot, CopiedItemsExists
 * and the selected items. Edit and delete sub-items pass themselves as command parameter and hold
 * their item in DataContext, the shape EditAction reads back. GetAllIntervalTypes returns the
 * children of the interval entity definition from the model.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Expects the clicked menu item as sender; items whose DataContext is not an IRSProxyItem
        /// are ignored.
        /// </summary>
        private void EditAction(Object sender)
        {
            RadMenuItem s = sender as RadMenuItem;

            if(s.DataContext is IRSProxyItem) windowController.ShowEditViewPopup((s.DataContext as IRSProxyItem), null);
        }

        /// <summary>
        /// Appends to the caller's list in place; each selected item must expose Caption and
        /// IntervalStart, since they are read dynamically.
        /// </summary>
        private void EditAndDeleteMenu(List<RadMenuItem> _contextMenu, List<dynamic> SelectedItems)
        {
            RadMenuItem edit = new RadMenuItem();
            edit.Header = env.GetLanguageString("OT_INTERVALFILTER_EDIT:sv-SE|Redigera|en-EN|Edit", true);
            edit.IsEnabled = false;
            edit.Icon = GetIcon("/RSPResource;component/Images/core/edit-32.png");
            _contextMenu.Add(edit);
            _contextMenu.Add(GetEmptyMenu());

            RadMenuItem copy = new RadMenuItem();
            copy.Header = env.GetLanguageString("OT_INTERVALFILTER_COPY:sv-SE|Kopiera|en-EN|Copy", true);
            copy.IsEnabled = false;
            copy.Icon = GetIcon("/RSPResource;component/Images/core/copy-32.png");
            _contextMenu.Add(copy);
            _contextMenu.Add(GetEmptyMenu());

            RadMenuItem paste = new RadMenuItem();
            paste.Header = env.GetLanguageString("OT_INTERVALFILTER_PASTE:sv-SE|Klistra in|en-EN|Paste", true);
            paste.IsEnabled = false;
            paste.Icon = GetIcon("/RSPResource;component/Images/core/clipboard-32.png");
            _contextMenu.Add(paste);
            _contextMenu.Add(GetEmptyMenu());

            RadMenuItem delete = new RadMenuItem();
            delete.Header = env.GetLanguageString("OT_INTERVALFILTER_DELETE:sv-SE|Ta bort|en-EN|Delete", true);
            delete.IsEnabled = false;
            delete.Icon = GetIcon("/RSPResource;component/Images/core/x-circle-32.png");
            _contextMenu.Add(delete);

            //Allow Paste of copied items

            if(SelectedSlot != null && CopiedItemsExists)
            {
                // Paste needs both a target slot and something already copied.
                paste.IsEnabled = true;
                paste.Command = Paste;
            }

            // With an empty selection, edit, copy and delete stay disabled and get no sub-items.
            if(SelectedItems.Count > 0)
            {
                edit.IsEnabled = true;
                delete.IsEnabled = true;
                copy.IsEnabled = true;
                copy.Command = Copy;

                // The edit submenu lists only items that have a start, sorted ascending by it; the
                // delete submenu below lists every selected item in selection order.
                foreach(dynamic item in SelectedItems.Where(x => x.IntervalStart != null).OrderBy(x => x.IntervalStart))
                {
                    //ADD EDIT IN MENU

                    RadMenuItem subedit = new RadMenuItem();
                    // Under an en-US culture, 5 March at 14:00 gives "5-3 P", as "t" is the first
                    // letter of the AM/PM designator.
                    subedit.Header = item.Caption + " " + (item.IntervalStart != null ? item.IntervalStart.ToString("d-M t") : "");
                    subedit.DataContext = item;
                    subedit.Command = Edit;
                    subedit.CommandParameter = subedit;
                    edit.Items.Add(subedit);
                }

                //ADD DELETEALL IN MENU
                RadMenuItem deleteAll = new RadMenuItem();
                deleteAll.Header = env.GetLanguageString("OT_INTERVALFILTER_DELETEALLSELECTED:sv-SE|Tabort alla markerade |en-EN|Delete all selected ", true);
                // The whole selection is the DataContext, so this one entry covers all selected
                // items.
                deleteAll.DataContext = SelectedItems;
                deleteAll.Command = DeleteAllSelected;
                delete.Items.Add(deleteAll);

                RadMenuItem sepp = new RadMenuItem();
                sepp.IsSeparator = true;
                sepp.IsEnabled = false;
                delete.Items.Add(sepp);

                foreach(dynamic item in SelectedItems)
                {
                    RadMenuItem subdelete = new RadMenuItem();
                    // A Tuesday, 5 March at 14:00 shows as "Tue-5/3 14:00" under an en-US culture;
                    // items without a start show only their caption.
                    subdelete.Header = item.Caption + " " + (item.IntervalStart != null ? item.IntervalStart.ToString("ddd-d/M HH:mm") : "");
                    subdelete.DataContext = item;
                    subdelete.Command = Delete;
                    subdelete.CommandParameter = subdelete;
                    delete.Items.Add(subdelete);
                }
            }
        }

        private List<IRSProxyItem> GetAllIntervalTypes()
        {
            // The final false argument is passed through to model.GetItem unchanged.
            return GetChilds(model.GetItem(DataRepositoryShared.RSEntityTypes.RSEntityDefinition, DataRepositoryShared.RSEntityTypes.RSInterval, false));
        }
    }
}
