/*
 * Builds the grid's commands: saving dirty data, opening detail popups, deleting, creating items,
 * copying and pasting items through the clipboard as XML, showing or hiding columns, and saving
 * the grid layout. The commands stay unset until InitActionHandlers runs. Delete opens a
 * confirmation popup whose close handler reads a Confirm flag from the dialog content's
 * DataContext. A confirmed delete marks each non-new item Disabled and saves it. Pressing OK
 * without Confirm shows an alert and reopens the same popup.
 */
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Helpers;
using Library.DataRepositoryShared.Xml;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using Prism.Regions;
using SLPropertyGrid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using XmlSerializer = Library.DataRepositoryShared.Xml.XmlSerializer;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        private void InitActionHandlers()
        {
            // Save passes its command parameter straight to IDataModel.Save and can execute only
            // while HasDirtyData is true.
            Save = new RelayCommand<IEnumerable<IRSProxyItem>>(items => _container.Resolve<IDataModel>().Save(items),
                items => HasDirtyData
                );

            // The item parameter is ignored. One popup opens for each entry in SelectedItems, so
            // selecting three rows opens three detail windows.
            ShowDetails = new RelayCommand<IRSProxyItem>((item) =>
            {
                foreach (IRSProxyItem passedItem in SelectedItems.Cast<IRSProxyItem>())
                {
                    // The details view model is looked up by the item's EntityTypeID as a string,
                    // with the item injected and newItem set to false.
                    var viewModel = _container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(passedItem.EntityTypeID.ToString(),
                       new ParameterOverride("item", passedItem),
                       new ParameterOverride("newItem", false)
                );
                    // Passes the grid's CurrentPart to the detail view model.
                    viewModel.CurrentPart = CurrentPart;
                    _windowController.ShowViewPopup(
                        viewModel,
                        false,
                        passedItem.Caption,
                        null,
                        null,
                        passedItem.Icon,
                        798, 598,
                        true,
                        passedItem,
                        true);
                }
            }
            , item => HasItemSelected);

            Delete = new RelayCommand<IRSProxyItem>((item) =>
            {
                try
                {
                    // With more than one row selected, the multi-delete popup gets the whole
                    // selection and OnClosedDeleteMany. Otherwise the command parameter goes to
                    // the single popup, whose handler OnClosed acts on _selectedItem.
                    if (SelectedItems.Count > 1)
                        _windowController.ShowDeleteEntitiesPopup(SelectedItems.Cast<IRSProxyItem>(), OnClosedDeleteMany);
                    else
                        _windowController.ShowDeleteEntityPopup(item, OnClosed);
                }
                catch (Exception ex)
                {
                    // Failures while opening the popup are logged and not rethrown.
                    _container.Resolve<ILog>().UnhandledException(ex, "InitActionHandlers");
                }
            }
                , items => HasItemSelected
                );

            CreateSubType = new RelayCommand<SubType>((item) =>
            {
                // _createScriptID is assigned before CreateNewItem runs, so that call can see the
                // subtype's script id.
                _createScriptID = item.CreateScriptID;
                CreateNewItem(item.EntityID);
            });

            // Create always builds an item of the grid's BaseType.
            Create = new RelayCommand(() => CreateNewItem(this.BaseType));

            CopyGuidToClipboard = new RelayCommand<IRSProxyItem>((x) =>
            {
                // A null parameter leaves the clipboard untouched.
                if (x != null)
                    System.Windows.Clipboard.SetText(x.ID.ToString());
            });

            AddingNewItem = new RelayCommand<GridViewAddingNewEventArgs>(AddingNewItemHandler);

            Connect = new RelayCommand(() =>
            {
                // Opens a selector for ParentReference on ParentItem. It can execute only while
                // HasReference is true.
                _windowController.ShowViewPopup(
                    _container.Resolve<ManyReferenceSelectorViewModel>(
                        new ParameterOverride("reference", ParentReference),
                        new ParameterOverride("parent", ParentItem)),
                    false,
                    ParentItem.Caption,
                    null,
                    null,
                    null,
                    798, 598,
                    true,
                    ParentItem,
                    false);
            },
            () => HasReference
            );


            Copy = new RelayCommand<IRSProxyItem>((item) =>
            {
        // Copy handles only the single parameter item, wrapped in a list because UnBoxItems and
        // ToXml take a collection.
        List<IRSProxyItem> items = new List<IRSProxyItem>();
                items.Add(item);
                Library.DataRepositoryShared.Xml.XmlSerializer serializer = new Library.DataRepositoryShared.Xml.XmlSerializer();
                DataConverter converter = new DataConverter(_container.Resolve<DataManager>().EntityDefinitions, _container.Resolve<ISerializeHelper>());
                // The XML uses the root name RSEntities. Paste passes clipboard text to
                // InsertEntitiesFromXML, so a copied item can be pasted back into this grid.
                System.Windows.Clipboard.SetText(serializer.ToXml("RSEntities", converter.UnBoxItems(items), 1));
            });

            ToggleColumn = new RelayCommand<RSColumn>((item) =>
            {
                // Runs synchronously on the dispatcher because Columns is bound to the UI.
                _dispatcher.Invoke(() =>
                {
                    // Columns are matched by UniqueName against the field caption after
                    // TypeHelper.RemoveIllegalChars.
                    if (item.Visible)
                    {
                        //Remove the Column
                        var columnToRemove = Columns.FirstOrDefault(x => x.UniqueName == TypeHelper.RemoveIllegalChars(item.FieldDefinition.Caption));
                        // If no matching column exists, Visible is still set to false.
                        if (columnToRemove != null)
                            Columns.Remove(columnToRemove);
                        item.Visible = false;
                    }
                    else
                    {
                        //Or add it if not already in Column List
                        if (Columns.FirstOrDefault(x => x.UniqueName == TypeHelper.RemoveIllegalChars(item.FieldDefinition.Caption)) == null)
                            Columns.Add(GenerateGridColumn(null, item.FieldDefinition));
                        item.Visible = true;
                    }

                    // Raises change notifications for Items and AllColumns so bindings pick up the
                    // new column set.
                    NotifyPropertyChanged(() => Items);
                    NotifyPropertyChanged(() => AllColumns);
                    if (View != null)
                    {
                        // The view is reached through dynamic to call Rebind on grdGridView. Any
                        // exception there is swallowed, so a view without that member is ignored.
                        try
                        {
                            ((dynamic)View).grdGridView.Rebind();
                        }
                        catch { }
                    }
                });
            });

            Paste = new RelayCommand(() =>
            {
                string text = System.Windows.Clipboard.GetText();
                _container.Resolve<IDataModel>().InsertEntitiesFromXML(text, BaseType);                
            });

            SaveGridView = new RelayCommand(() =>
            {
                SaveGridViewMethod();
            });

            SaveGridViewAs = new RelayCommand(() =>
            {
                SaveGridViewAsMethod();
            });
        }

        public void SaveGridViewMethod()
        {
            // Saves the layout under the current view id, with an empty string as the second
            // argument.
            SaveSettings(CurrentViewID, "");
        }

        private void OnClosed(object sender, WindowClosedEventArgs e)
        {
              // A dialog closed without a result does nothing.
              if (e.DialogResult.HasValue)
                {
                    // Reads the Confirm flag by casting the sender chain RadWindow, RadConfirm,
                    // UserControl to the popup item's DataContext. Deletion is a soft delete: the
                    // item is marked Disabled and saved. New items are skipped.
                    if (e.DialogResult.Value && ((WindowController.DeleteEntityPopupItem)((UserControl)((RadConfirm)((RadWindow)sender).Content).Content).DataContext).Confirm)
                    {
                        if (!_selectedItem.IsNew)
                        {
                            _selectedItem.Disabled = true;
                            _environment.Model.Save(_selectedItem);
                        }
                    }
                    else if (e.DialogResult.Value)
                    {
                        // OK without Confirm alerts and reopens the popup with the same handler.
                        // This repeats until the user confirms or cancels, since a false result
                        // ends the loop.
                        RadWindow.Alert(_environment.GetLanguageString("DELETE_POPUP_ALERT_NO_CONFIRMATION", true));
                        _windowController.ShowDeleteEntityPopup(_selectedItem, OnClosed);
                    }
                }
        }

        private void OnClosedDeleteMany(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult.HasValue)
            {
                 // Same flow as OnClosed, but reads the multi-delete popup's item type and acts on
                 // every selected row.
                 if (e.DialogResult.Value && ((WindowController.DeleteEntitiesItem)((UserControl)((RadConfirm)((RadWindow)sender).Content).Content).DataContext).Confirm)
                {
                    // The selection is copied into a list first, so changes to SelectedItems while
                    // saving cannot disturb the loop.
                    foreach (var item in SelectedItems.Cast<IRSProxyItem>().ToList())
                    {
                        if (!item.IsNew)
                        {
                            item.Disabled = true;
                            _environment.Model.Save(item);
                        }
                    }
                }
                else if (e.DialogResult.Value)
                {
                    RadWindow.Alert(_environment.GetLanguageString("DELETE_POPUP_ALERT_NO_CONFIRMATION", true));
                    // The reopened popup receives the current selection again.
                    _windowController.ShowDeleteEntitiesPopup(SelectedItems.Cast<IRSProxyItem>(), OnClosedDeleteMany);
                }
            }
        }
    }
}
