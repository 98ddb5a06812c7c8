/*
 * Handles the details view's commands: creating a new item in its own popup, checking required
 * fields, saving, finishing a new-item save, and clipboard and popup helpers. Both save paths call
 * ValidateFields first. It stops at the first required field that fails and shows an alert whose
 * text comes from GetValidationErrorLanguageString. SaveItemAction stores CurrentItem through
 * IDataModel and, for a new item, runs NewItemSavedCompleted. That method clears _items, refreshes
 * the parent reference, and then either closes the window or reopens the saved item as an existing
 * one.
 */
using DataRepositoryShared;
using Library.DataProxy.Model;
using Library.DataProxy.Helpers;
using Library.DataRepositoryShared.Xml;
using Microsoft.Practices.Unity;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// The details view model.
    /// </summary>
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        #region Public methods

        /// <summary>
        /// Creates the new item.
        /// </summary>
        /// <param name="id">The entity type id of the new item.</param>
        private void CreateNewItem(Guid id)
        {
            // When there is a CurrentPart it is added to the new item's Parts through dynamic, so
            // the runtime type of the item must expose a Parts collection.
            var eventItem = CreateEmptyItem(id);
            IDetailsViewModel vm = null;

            if (CurrentPart != null)
            {
                ((dynamic)eventItem).Parts.Add(CurrentPart);
            }

            // These overrides are matched by constructor parameter name on the located view model
            // and mark it as a new item whose parent is this view model.
            var overrideList = new List<ParameterOverride>();

            overrideList.Add(new ParameterOverride("item", eventItem));
            overrideList.Add(new ParameterOverride("newItem", true));
            overrideList.Add(new ParameterOverride("parent", this));

            // Parent context, and the part, are only passed on when this view itself was opened
            // with a parent item.
            if (_parentItem != null)
            {
                overrideList.Add(new ParameterOverride("parentItem", _parentItem));
                overrideList.Add(new ParameterOverride("parentReference", _parentReference));

                if (CurrentPart != null)
                {
                    overrideList.Add(new ParameterOverride("part", CurrentPart));
                }
            }

            // The locator key is the entity type id as a string, so each entity type can resolve
            // to its own details view model.
            vm = _container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(id.ToString(), overrideList.ToArray());

            // new item can be a part. otherwise this is covered in the controller.
            vm.CurrentPart = CurrentPart;

            // The popup is titled with the new item's caption and opens full screen, with 798 by
            // 598 as its size values.
            _windowController.ShowViewPopup((ViewModelBase)vm, false, eventItem.Caption, null, null, null, 798, 598,fullScreen:true);
        }

        /// <summary>
        /// Saves the and close action.
        /// </summary>
        private void SaveAndCloseAction()
        {
            // If validation fails, nothing is saved and the window stays open.
            if (!ValidateFields()) return;

            Save.Execute(null);
            CloseWindow();
        }

        /// <summary>
        /// Saves the item action.
        /// </summary>
        private void SaveItemAction()
        {
            if(!ValidateFields()) return;

            // The save is called synchronously here, so the completion handler is then invoked
            // directly with a null error.
            _container.Resolve<IDataModel>().Save(CurrentItem);

            if (NewItem)
            {
                NewItemSavedCompleted(CurrentItem, null);
            }

            // Only an RSLink sender is told, so it can update its display of references.
            if (_senderUserControl != null && _senderUserControl is RSLink)
            {
                (_senderUserControl as RSLink).NotifyReferenceChanged();
            }


        }

        /// <summary>
        /// Returns false when there is no item or when a required field fails. Returns true when
        /// all fields pass, and also when an exception is thrown, which is only logged, so an error
        /// inside validation does not block saving.
        /// </summary>
        private bool ValidateFields()
        {
            try
            {
                if(CurrentItem == null) return false;

                List<RSMetaField> requiredFields = CurrentItem.MetaEntity.Columns.Values.Where(x => x.Required).ToList();

                foreach (var field in requiredFields)
                {
                    // this hack is to fix the other field, which don't really exists on the entity.
                    if(CurrentItem is CompressedBase)
                    {
                        // For CompressedBase items the caption, stripped of illegal characters, is
                        // checked as a property name, and required fields with no such property
                        // are skipped.
                        string fixedFieldName = TypeHelper.RemoveIllegalChars(field.Caption);

                        if (!TypeHelper.PropertyExists(CurrentItem, fixedFieldName))
                        {
                            continue;
                        }
                    }

                    // DoValidation is called dynamically with the item, the field caption and the
                    // current value. A non-empty result is treated as the error message key.
                    var value = ((dynamic)CurrentItem).DoValidation(CurrentItem, field.Caption, TypeHelper.GetProperty(CurrentItem, field.Caption));

                    if(!string.IsNullOrEmpty(value))
                    {
                        // An entity definition item serves as its own definition for the text
                        // lookup. Any other item uses the definition fetched by its EntityTypeID.
                        if (CurrentItem.EntityTypeID == RSEntityTypes.RSEntityDefinition)
                        {
                            RadWindow.Alert(new DialogParameters() { Content =
                                GetValidationErrorLanguageString(CurrentItem, field.Caption, value)});
                        }
                        else
                        {
                            RadWindow.Alert(new DialogParameters()
                                { Content =
                                    GetValidationErrorLanguageString(_environment.Model.GetItem(CurrentItem.EntityTypeID), field.Caption, value)});
                        }

                        // Only the first failing field is reported.
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                _environment.Log.Error("Failed to validate fields. ", ex, "ValidateFields");
            }

            return true;
        }

        /// <summary>
        /// Gets the language string.
        /// Tries to find the  name origin is this FIELD_Definition_Field else uses entity definition field
        /// Then tries to get language string, if none is found returns the fallback value
        /// </summary>
        /// <param name="currentItem">The item.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fallBackValue">The fall back value.</param>
        /// <returns>System.String.</returns>
        private string GetValidationErrorLanguageString(IRSProxyItem currentItem, string fieldName, string fallBackValue)
        {
            try
            {
                // For example, caption "Order" and field "amount" give the key
                // "FIELD_ORDER_AMOUNT".
                string languageStringReference = string.Format("FIELD_{0}_{1}", currentItem.Caption.ToUpper(),
                    fieldName.ToUpper());

                string languageString = _environment.GetLanguageString(languageStringReference, false);

                // A returned string equal to the key means no translation exists. The lookup then
                // recurses up BaseType until one is found or the item is its own base type.
                if (languageStringReference == languageString && ((dynamic)currentItem).BaseType != currentItem)
                {
                    return GetValidationErrorLanguageString(((dynamic)currentItem).BaseType, fieldName, fallBackValue);
                }
                else if (languageStringReference == languageString)
                {
                    // At the root with no translation, the validation message itself is translated
                    // and returned.
                    return _environment.GetLanguageString(fallBackValue, false);
                }

                // With a translation, the result is the localized invalid-value prefix followed by
                // the translated field name in quotes.
                return $"{_environment.GetLanguageString("DETAILCARD_INVALID_VALUE", false)} '{languageString}'";
            }
            catch(Exception)
            {
                // Any failure, such as a null caption or a missing BaseType member, falls back to
                // translating the validation message.
                return _environment.GetLanguageString(fallBackValue, false);
            }
        }

        /// <summary>
        /// News the item cached completed.
        /// </summary>
        /// <param name="savedItem">The saved item.</param>
        /// <param name="error">The error.</param>
        private void NewItemSavedCompleted(IRSProxyItem savedItem, Exception error)
        {
            if (error == null)
            {
                // From here on the view treats the item as existing, so a later save does not run
                // this handler again.
                NewItem = false;

                // Should only exist one item in list. this is where the new item is being saved.
                _items.Clear();

                var item = savedItem;

                if (_parentReference != null)
                {
                    if (_parentReference.Items != null)
                    {
                        // Refreshing the parent's reference list lets it include the newly saved
                        // item.
                        _parentReference.Items.Refresh();
                    }

                    if (_parentReference.Parent != null)
                    {
                        // this is done to inform the link control that the number of references has changed.
                        _parentReference.Parent.RaisePropertyChangedNoUpdate(_parentReference.PropertyName);
                    }
                }

                // When the window is closing, it closes now instead of reloading the saved item
                // into the view.
                if (_closing)
                {
                    CloseWindow();
                }
                else
                {
                    InitializeExistingItem(item);
                }
            }
            else
            {
                // A failed save is only logged. IsBusy is reset on both paths.
                _container.Resolve<ILog>().UnhandledException(error, "NewItemSavedCompleted");
            }

            IsBusy = false;
        }

        /// <summary>
        /// Copies the GUID action.
        /// </summary>
        private void CopyGuidAction()
        {
            Clipboard.SetText(CurrentItem.ID.ToString());            
        }

        /// <summary>
        /// Copies the get item Statement action.
        /// </summary>
        private void GetItemAction()
        {
            // Copies a code statement that loads this item by its ID.
            Clipboard.SetText($"_environment.Model.GetItem(Guid(\"{CurrentItem.ID.ToString()}\"))");
        }

        /// <summary>
        /// The export action.
        /// </summary>
        private void ExportAction()
        {
            var serializer = new XmlSerializer();
            // The converter uses the loaded entity definitions to unbox the item into a form the
            // XML serializer writes under the root "RSEntities".
            var converter = new DataConverter(_container.Resolve<DataManager>().EntityDefinitions, _container.Resolve<ISerializeHelper>());

            Clipboard.SetText(serializer.ToXml("RSEntities", converter.UnBoxItems(new List<IRSProxyItem> { CurrentItem })));
        }

        private void OpenDefinitionAction()
        {
            // Opens an edit popup for the entity definition of the current item's type.
            _windowController.ShowEditViewPopup(_environment.Model.GetItem(CurrentItem.EntityTypeID));
        }

        private void OpenListAction()
        {
            // Resolves the grid from the OfficeTools module's container, with dataType set to the
            // current entity type so it lists items of that type.
            var vm = _environment.Container.Resolve<IOfficeToolsModule>().Container.Resolve<GridViewModel>("", new ParameterOverride("dataType", CurrentItem.EntityTypeID));

            _windowController.ShowViewPopup(vm, false, "", null, null, null, 798, 598, fullScreen: true);
        }
        #endregion
    }
}
