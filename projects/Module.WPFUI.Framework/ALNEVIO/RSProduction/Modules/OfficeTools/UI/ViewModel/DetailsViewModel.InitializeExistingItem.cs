/*
 * Sets up the details view model for an item that already exists. It stores and selects the item,
 * wires the save, close, create and delete commands, and, when UseViewSetting is false, builds one
 * grid view model per reference collection of the item. Each grid is resolved from the Unity
 * container with the reference's data type, the reference and the parent item passed as
 * constructor overrides, then given a caption. The grids are exposed through References, sorted by
 * caption.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        private void InitializeExistingItem(IRSProxyItem item)
        {
            _items.Add(item);

            CurrentItem = item;

            Save = new RelayCommand(SaveItemAction);
            SaveAndClose = new RelayCommand(SaveAndCloseAction);
            SaveAndCreate = new RelayCommand(SaveAndCreateAction);
            Delete = new RelayCommand(DeleteAction);

            // Grid building is skipped when the current item is null or UseViewSetting is true,
            // and References then keeps whatever it held before.
            if (_currentItem != null && !this.UseViewSetting)
            {
                IEnumerable<RSReferenceInfo> references = CurrentItem.GetReferenceCollections();
                List<IViewModelBase> viewModelBases = new List<IViewModelBase>();

                foreach (RSReferenceInfo reference in references)
                {
                    if (reference != null)
                    {
                        try
                        {
                            bool autoGenerateField = CurrentItem.MetaEntity.Columns.ContainsKey(reference.FieldID)
                                                         ? CurrentItem.MetaEntity.Columns[reference.FieldID].AutoGenerateField
                                                         : true;
                            if (autoGenerateField || _environment.CurrentUserHasAdminRights)
                            {
                                GridViewModel gridViewModel = _container.Resolve<GridViewModel>(new List<ParameterOverride>{
                                                                                                 new ParameterOverride("dataType", reference.ReferenceDataType),
                                                                                                 new ParameterOverride("reference", reference),
                                                                                                 new ParameterOverride("parent", _currentItem)
                                                                                                     }.ToArray());

                                gridViewModel.CurrentPart = this.CurrentPart;

                                string caption = GetTranslatedCaption(_currentItem.MetaEntity, reference);
                                // Admin-only grids are marked by wrapping the caption, so "Orders"
                                // becomes "[Orders]".
                                if (!autoGenerateField && _environment.CurrentUserHasAdminRights)
                                {
                                    caption = string.Format("[{0}]", caption);
                                }
                                gridViewModel.Caption = caption;

                                viewModelBases.Add(gridViewModel);
                            }
                        }
                        catch (Exception e)
                        {
                            // A reference that fails is logged and skipped, so the remaining grids
                            // still load.
                            _environment.Log.Warning(string.Format("Could not load grid for reference: {0}", reference.Caption ?? ""), e, "InitializeExistingItem");
                        }
                    }
                }

                // The backing field is replaced directly, so the change notification has to be
                // raised by hand.
                _references = new ObservableCollection<IViewModelBase>(viewModelBases.OrderBy(x => x.Caption));
                NotifyPropertyChanged(() => this.References);
            }
        }
    }
}
