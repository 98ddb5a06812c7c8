/*
 * Builds the details view model for an item being edited or created. The constructor stores the
 * injected services and, when a usable parent item and reference are given, links the new item
 * back to that parent through reflection. It then reads the item's entity definition to decide
 * whether the delete and create buttons show. It also collects the detail view settings that apply
 * to the current user, sorted by sort number. Categories are built only when no view setting is in
 * use, then the item is initialized as new or existing, and the commands are created.
 */
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Collections;
using Library.GUIControls;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.CSharp.RuntimeBinder;
using System.Reflection;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ALNEVIO.RSProduction.Framework.Services;
using Library.DataProxy;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Is the base class you need to derive your own details viewmodel from.
    /// </summary>
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        List<IRSProxyItem> _detailViewSettings = new List<IRSProxyItem>();
        ObservableCollection<IRSProxyItem> _items = new ObservableCollection<IRSProxyItem>();
        List<string> _categories = new List<string>();
        ObservableCollection<IViewModelBase> _references = new ObservableCollection<IViewModelBase>();
        Guid developerUserGroupID = new Guid("6bb302c4-fd5b-42bb-9949-597648fba820");

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="container">Is the unity container. Use it to resolve services and other things.</param>
        /// <param name="item">Is the item to edit or create new</param>
        /// <param name="newItem">Is true if create new. False if edit existing</param>
        /// <param name="parentItem">Parent item if new item and the item is created from a reference</param>
        /// <param name="parentReference">Parent reference if new item and the item is created from a reference</param>
        public DetailsViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, IRSProxyItem parentItem, RSReferenceInfo parentReference, ILocalizationService localizationService, object senderUserControl = null) :
            base(container)
        {
            // A parent with no entity type, or an empty one, is dropped together with its
            // reference, so the parent-linking step below is skipped.
            if (parentItem?.EntityTypeID == null || parentItem.EntityTypeID.Equals(Guid.Empty))
            {
                parentItem = null;
                parentReference = null;
            }

            // Store the items
            _container = container;
            _environment = container.Resolve<IEnvironment>();
            _newItem = newItem;
            _parentReference = parentReference;
            _parentItem = parentItem;
            _windowController = container.Resolve<IWindowController>();

            _currentItem = item;
            _senderUserControl = senderUserControl;
            _localizationService = localizationService;

            // Set parent
            if (_parentReference != null && _parentItem != null)
            {
                // The parent's reference column names an endpoint column on the item. That
                // column's caption is used as a property name on the item's runtime type, so a
                // caption that matches no property leaves the item unlinked.
                var parentReferenceId = _parentItem.MetaEntity.Columns[_parentReference.FieldID].ReferenceEndpointID;
                var propertyName = item.MetaEntity.Columns[parentReferenceId].Caption;
                var prop = item.GetType().GetProperty(propertyName);

                if (prop != null)
                {
                    // BaseType is compared exactly, so only a property whose type derives directly
                    // from RSReferenceCollectionBase has the parent added to its collection. A
                    // property holding a single proxy item is set to the parent instead.
                    if (prop.PropertyType.BaseType == typeof(RSReferenceCollectionBase))
                        ((RSReferenceCollectionBase)prop.GetValue(item, null)).Add(parentItem);
                    else if (typeof(IRSProxyItem).IsAssignableFrom(prop.PropertyType))
                        prop.SetValue(item, parentItem, null);
                }
            }

            // When the definition is not found, the button flag keeps its default and no detail
            // view settings are loaded.
            dynamic ed = _environment.Model.GetItem(RSEntityTypes.RSEntityDefinition, item.EntityTypeID, false);
            if (ed != null)
            {
                // The buttons show when the definition is not read-only, and always for the super
                // admin user.
                _showDeleteAndCreateButton = !ed.IsReadOnly || ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.CurrentUserID == RSInstances.RSSuperAdmin;

                if (TypeHelper.PropertyExists(ed, "ViewSettings"))
                {
                    // A setting applies when it is a detail view setting and either has no users
                    // and no groups, lists the current user directly, or has a group whose users
                    // include the current user.
                    DetailViewSettings = (((RSReferenceCollectionBase)ed.ViewSettings).Where((dynamic x) => x.EntityTypeID == RSEntityTypes.RSDetailViewSetting
                                    &&
                                    (x.Users.Count == 0 && x.UserGroups.Count == 0
                                     || x.Users.Contains(_environment.CurrentUser)
                                     || ((RSReferenceCollectionBase)x.UserGroups).Any((dynamic y) => y.Users.Contains(_environment.CurrentUser))))
                        .OrderBy(x => x.Sortnumber)).Cast<IRSProxyItem>().ToList();
                }
            }

            // Categories are built from the item only when no view setting is in use. This happens
            // before the item is initialized as new or existing.
            if (!UseViewSetting)
                InitializeCategories(item);

            // Initialize the item depending on if it is an edit or new item
            if (NewItem)
                InitializeNewItem(item);
            else
                InitializeExistingItem(item);
            Close = new RelayCommand(() => CloseWindow());

            // The developer commands are assigned here only when IsDeveloper holds. For other
            // users this constructor leaves them unset.
            if (IsDeveloper)
            {
                CopyGuid = new RelayCommand(CopyGuidAction);
                GetItem = new RelayCommand(GetItemAction);
                Export = new RelayCommand(ExportAction);
                OpenDefinition = new RelayCommand(OpenDefinitionAction);
                OpenList = new RelayCommand(OpenListAction);
            }
        }
    }
}
