/*
 * Saves the grid's current layout into a grid-view setting entity, using the shared
 * _environment.Model as the store. It loads the settings for the given view ID, or creates and
 * saves new ones. It then brings the field settings in line with the visible columns and their
 * display order, and disables any field settings whose columns are gone. Next it stores or clears
 * the sort setting. Only for newly created settings does it finish by opening a details popup for
 * them.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    #region Using Directives
    using Controllers;
    using DataRepositoryShared;
    using Framework.Data.Model;
    using Framework.UI.ViewModel;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Transactions;
    using System.Windows;
    using Telerik.Windows.Controls;
    using Utils;
    using ViewModelBase = Framework.UI.ViewModel.ViewModelBase;
    #endregion

    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        #region settings

        private void SaveSettings(Guid currentViewID, string name)
        {
            // settings is dynamic; a null result means no item exists for currentViewID, which
            // leads to the create branch.
            dynamic settings = _environment.Model.GetItem(currentViewID);
            bool isNew = false;
            var baseTypeProxy = _environment.Model.GetItem(BaseType);
            if (settings == null)
            {
                settings = _environment.Model.CreateNew(RSEntityTypes.RSGridViewSetting);
                settings.EntityType = baseTypeProxy;
                settings.Name.Value = name;
                isNew = true;
                // The new settings are saved before any field or sort setting links to them
                // through ViewSettings.Add.
                _environment.Model.Save(settings);
            }
            // This snapshot holds the existing field settings. Each one matched to a current
            // column is removed from it below, so only stale settings remain to be disabled.
            var fieldsToDel = ((RSReferenceCollectionBase)settings.FieldSettings).ToList();
            var columnSorting = Columns
                .OrderBy(x => x.DisplayIndex)
                .ToList();
            foreach (var column in columnSorting)
            {
                // A grid column is matched by comparing its UniqueName with the field caption
                // after illegal characters are stripped; a column with no match is skipped
                // entirely.
                var dataColumn = AllColumns
                    .FirstOrDefault(x => x.FieldDefinition.Caption.RemoveIllegalChars() == column.UniqueName);
                if (dataColumn != null)
                {
                    // The match accepts the field definition's own ID or its ReferenceEndpointID,
                    // so a reference column finds a setting stored against either one.
                    var fieldSetting = ((RSReferenceCollectionBase)settings.FieldSettings)
                        .FirstOrDefault((dynamic x) => x.FieldDefinition != null && 
                                        ( x.FieldDefinition.ID == dataColumn.FieldDefinition.ID || 
                                        x.FieldDefinition.ID == dataColumn.FieldDefinition.ReferenceEndpointID ));
                    if (fieldSetting == null)
                    {
                        // The new field setting is bound to a field definition found with the same
                        // ID-or-endpoint rule used for matching.
                        fieldSetting = _environment.Model.CreateNew(new Guid("cf428a3d-0b73-4291-9af9-59d5888873ba"));
                        var field = _environment.Model.GetItems(RSEntityTypes.RSFieldDefinition, true).FirstOrDefault(x => x.ID == dataColumn.FieldDefinition.ID || x.ID == dataColumn.FieldDefinition.ReferenceEndpointID);
                        fieldSetting.FieldDefinition = field;
                        fieldSetting.ViewSettings.Add(settings);
                    }
                    else
                    {
                        fieldsToDel.Remove(fieldSetting);
                    }
                    // New and matched settings both take the column's current DisplayIndex.
                    // Reordering columns therefore rewrites SortNumber on every matched setting.
                    fieldSetting.SortNumber = column.DisplayIndex;
                    _environment.Model.Save(fieldSetting);
                }
            }
            // Settings left over belong to columns no longer shown; they are flagged Disabled and
            // saved rather than removed.
            foreach (var field in fieldsToDel)
            {
                field.Disabled = true;
                _environment.Model.Save(field);
            }
            // Only the first column with an ascending or descending state is kept, so in a
            // multi-column sort the other columns are not stored.
            var sortingColumn = Columns.FirstOrDefault(x => x.SortingState == SortingState.Ascending || x.SortingState == SortingState.Descending);

            if (sortingColumn != null)
            {
                var dataColumn = AllColumns
                   .FirstOrDefault(x => x.FieldDefinition.Caption.RemoveIllegalChars() == sortingColumn.UniqueName);
                if (dataColumn != null)
                {
                    // The first existing sort setting is reused and overwritten; a new one is
                    // created only when none exists.
                    dynamic sortSetting = ((RSReferenceCollectionBase)settings.SortSettings).FirstOrDefault();
                    if (sortSetting == null)
                    {
                        sortSetting = _environment.Model.CreateNew(new Guid("abae35e5-f09a-4084-abdf-f223aaa1fd68"));
                        sortSetting.ViewSettings.Add(settings);
                    }
                    var field = _environment.Model.GetItems(RSEntityTypes.RSFieldDefinition, true).FirstOrDefault(x => x.ID == dataColumn.FieldDefinition.ID || x.ID == dataColumn.FieldDefinition.ReferenceEndpointID);
                    sortSetting.FieldDefinition = field;
                    // Any state other than Descending reaches here as Ascending, so Descending is
                    // false.
                    if (sortingColumn.SortingState == SortingState.Descending)
                    {
                        sortSetting.Descending = true;
                    }
                    else
                    {
                        sortSetting.Descending = false;
                    }
                    _environment.Model.Save(sortSetting);
                }
            }
            else
            {
                // When no column is sorted, every existing sort setting is disabled and saved.
                var sortToDel = ((RSReferenceCollectionBase)settings.SortSettings).ToList();
                foreach(var item in sortToDel)
                {
                    item.Disabled = true;
                    _environment.Model.Save(item);
                }
            }

            var filters = Columns.Where(x => x.ColumnFilterDescriptor != null && x.ColumnFilterDescriptor.IsActive).ToList();
            foreach (var filter in filters)
            {
                var dataColumn = AllColumns
                   .FirstOrDefault(x => x.FieldDefinition.Caption.RemoveIllegalChars() == filter.UniqueName);
            }
            
            // Only newly created settings open the details view, which receives settings as its
            // item with newItem false and uses their Caption as the popup title.
            if (isNew)
            {
                var viewLocator = _container.Resolve<IViewModelLocator>();
                var modelType = BaseType.ToString();
                var details = viewLocator.Locate<IDetailsViewModel>(modelType, new ParameterOverride("item", settings), new ParameterOverride("newItem", false));
                details.CurrentPart = CurrentPart;
                _windowController.ShowViewPopup((ViewModelBase)details, false, settings.Caption);
            }
        }

        #endregion
    }
}
