/*
 * Builds reference captions, sets up a newly created item and tears the details view model down.
 * GetTranslatedCaption looks up the reference's meta field in the model, first by its ID and then
 * by its reference endpoint ID, and asks the localization service for a translation, falling back
 * to the raw caption. InitializeNewItem adds the item to the item list, makes it current and
 * rebuilds the save and delete commands. Closing the attached popup window triggers base disposal,
 * and Dispose releases references, clears the collections and disposes the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using DataRepositoryShared.Syncronization;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        /// <summary>
        /// Pairs an item with a sort position and a flag marking whether it is a page.
        /// </summary>
        public class LeftLinkObject
        {
            public dynamic Item { get; set; }
            public int SortNumber { get; set; }
            public bool IsPage { get; set; }
        }
        private IRSProxyItem CreateEmptyItem(Guid entityTypeID)
        {
            return _environment.Model.CreateNew(entityTypeID);
        }

        private string GetTranslatedCaption(RSMetaEntity metaEntity, RSReferenceInfo referenceInfo)
        {
            // Set only when the item is found through the endpoint ID, so the translation service
            // knows the caption belongs to the referencing side.
            bool iscallingItemReference = false;

            if (referenceInfo.MetaField != null)
            {
                IRSProxyItem proxyItem = _environment.Model.GetItem(referenceInfo.MetaField.ID);

                if (proxyItem == null)
                {
                    proxyItem = _environment.Model.GetItem(referenceInfo.MetaField.ReferenceEndpointID);

                    iscallingItemReference = true;
                }

                if (proxyItem == null)
                {
                    return referenceInfo.Caption;
                }

                return _localizationService.GetFieldTranslation(proxyItem, iscallingItemReference, metaEntity.ID);
            }

            if (referenceInfo.Parent.MetaEntity != null)
            {
                // Example: parent caption "Order" and reference caption "Customer" give the key
                // "FIELD_ORDER_CUSTOMER".
                return _localizationService.GetLanguageString("FIELD_"  + referenceInfo.Parent.MetaEntity.Caption.ToUpper() + "_" +  referenceInfo.Caption.ToUpper(), false);
            }

            return referenceInfo.Caption;
        }

        protected override void PopupServiceAttached()
        {
            // Closing the popup window runs base disposal through the parameterless Dispose.
            PopupService.AfterCloseWindow = () =>
            {
                base.Dispose();
            };
            base.PopupServiceAttached();
        }

        protected override void Dispose(bool disposing)
        {
            
            // Each reference is disposed before the list is cleared, so none is dropped while
            // still undisposed.
            foreach (var item in References)
            {
                item.Dispose();
            }

            References.Clear();
            Items.Clear();
            _senderUserControl = null;
            ((this.View as DetailsView))?.Dispose();
            base.Dispose(disposing);
        }

        protected virtual void InitializeNewItem(IRSProxyItem item)
        {
            _items.Add(item);
            CurrentItem = item;
            // New command instances replace earlier ones so that they act on the item just made
            // current.
            Save = new RelayCommand(SaveItemAction);
            SaveAndClose = new RelayCommand(SaveNewAndCloseAction);
            SaveAndCreate = new RelayCommand(SaveAndCreateAction);

            Delete = new RelayCommand(DeleteAction);
        }
    }
}
