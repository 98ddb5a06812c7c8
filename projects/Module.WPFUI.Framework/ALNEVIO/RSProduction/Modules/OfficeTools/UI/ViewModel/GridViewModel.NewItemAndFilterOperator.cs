/*
 * Opens a details popup for a newly created item and maps filter-type GUIDs to Telerik filter
 * operators. CreateNewItem gets an empty item from CreateEmptyItem, which uses a pending create
 * script ID only once. It then attaches the current part, resolves a details view model with
 * parameter overrides that depend on whether a parent item is set, and shows it in a popup. The
 * popup's headline and icon fall back to values from the entity type. GetOperator is a fixed
 * lookup with IsEqualTo as its default.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using Telerik.Windows.Data;
using FilterOperator = Telerik.Windows.Data.FilterOperator;

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Resources;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;

using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        public void SaveGridViewAsMethod()
        {
            SaveSettings(Guid.Empty, "Testsetting");
        }

        private void CreateNewItem(Guid id)
        {
            IRSProxyItem rspItem = this.CreateEmptyItem(id);
            IDetailsViewModel detailsViewModel = null;

            // The part is added through dynamic, so an item type without a Parts collection fails
            // only at run time, not at compile time.
            if (this.CurrentPart != null)
            {
                ((dynamic)rspItem).Parts.Add(this.CurrentPart);
            }

            // With a parent item set, the parent item and parent reference are passed as extra
            // overrides. Otherwise only the item, the newItem flag and this grid are passed.
            if (this._parentItem != null)
            {
                detailsViewModel = this._container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(id.ToString(), new ParameterOverride("item", rspItem), new ParameterOverride("newItem", true), new ParameterOverride("parentItem", this._parentItem), new ParameterOverride("parentReference", this._parentReference), new ParameterOverride("parent", this));
            }
            else
            {
                detailsViewModel = this._container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(id.ToString(), new ParameterOverride("item", rspItem), new ParameterOverride("newItem", true), new ParameterOverride("parent", this));
            }

            // CurrentPart is copied to the details view model even when it is null.
            detailsViewModel.CurrentPart = this.CurrentPart;

            string headline = rspItem.Caption;
            string icon = rspItem.Icon;
            IRSProxyItem entityType = this._environment.Model.GetItem(id);
            if (entityType != null)
            {
                // If the caption is blank, the headline becomes the CREATE_BUTTON text, then ": ",
                // then the text for "ENTITY_" plus the entity type's ToString(). Both fallbacks
                // apply only when the model returns an item for id.
                if (string.IsNullOrWhiteSpace(headline))
                {
                    headline = this._environment.GetLanguageString("CREATE_BUTTON", true) + ": " + this._environment.GetLanguageString("ENTITY_" + entityType.ToString(), true);
                }
                // The item's own icon is kept only when ResourceHelper finds that image. Otherwise
                // the entity type's icon is used.
                if (!ResourceHelper.ImageExists(icon))
                {
                    icon = entityType.Icon;
                }
            }

            // The located view model is cast to ViewModelBase, so a locator result of another type
            // throws InvalidCastException here.
            this._windowController.ShowViewPopup((ViewModelBase)detailsViewModel, false, headline, null, null, icon, 798, 598, true, null, false);
        }

        private IRSProxyItem CreateEmptyItem(Guid entityTypeID)
        {
            // With no script ID pending, the item is created by the plain CreateNew overload.
            if (this._createScriptID == Guid.Empty)
            {
                return _environment.Model.CreateNew(entityTypeID);
            }

            IRSProxyItem result = _environment.Model.CreateNew(entityTypeID, _createScriptID);
            // The script ID is cleared after one use, so only this item gets it. Later calls go
            // back to plain CreateNew until the field is set again.
            _createScriptID = Guid.Empty;

            return result;
        }

        /// <summary>
        /// Compares the GUID against each FilterTypes value in turn and returns the operator of the
        /// first match.
        /// </summary>
        protected FilterOperator GetOperator(Guid guid)
        {
            if (guid == FilterTypes.Contains)
            {
                return FilterOperator.Contains;
            }
            else if (guid == FilterTypes.DoesNotContain)
            {
                return FilterOperator.DoesNotContain;
            }
            else if (guid == FilterTypes.EndsWith)
            {
                return FilterOperator.EndsWith;
            }
            else if (guid == FilterTypes.IsContainedIn)
            {
                return FilterOperator.IsContainedIn;
            }
            else if (guid == FilterTypes.IsEmpty)
            {
                return FilterOperator.IsEmpty;
            }
            else if (guid == FilterTypes.IsEqualTo)
            {
                return FilterOperator.IsEqualTo;
            }
            else if (guid == FilterTypes.IsGreaterThan)
            {
                return FilterOperator.IsGreaterThan;
            }
            else if (guid == FilterTypes.IsGreaterThanOrEqualTo)
            {
                return FilterOperator.IsGreaterThanOrEqualTo;
            }
            else if (guid == FilterTypes.IsLessThan)
            {
                return FilterOperator.IsLessThan;
            }
            else if (guid == FilterTypes.IsLessThanOrEqualTo)
            {
                return FilterOperator.IsLessThanOrEqualTo;
            }
            else if (guid == FilterTypes.IsNotEmpty)
            {
                return FilterOperator.IsNotEmpty;
            }
            else if (guid == FilterTypes.IsNotEqualTo)
            {
                return FilterOperator.IsNotEqualTo;
            }
            else if (guid == FilterTypes.IsNotNull)
            {
                return FilterOperator.IsNotNull;
            }
            else if (guid == FilterTypes.IsNull)
            {
                return FilterOperator.IsNull;
            }
            else if (guid == FilterTypes.StartsWith)
            {
                return FilterOperator.StartsWith;
            }

            // Any GUID that matches none of the FilterTypes values yields IsEqualTo rather than an
            // error.
            return FilterOperator.IsEqualTo;
        }
    }
}
