/*
 * Exposes a Telerik grid of proxy items to a WPF view: which items are shown, which one is
 * selected, its parent item and reference, the view settings, the columns and the commands the
 * view binds to. Setters raise change notices so bindings refresh. Changing the parent item or
 * parent reference also asks the Connect command to re-check whether it can run. Choosing a view
 * setting, directly, by ID or by assigning a new settings list, loads that setting and then
 * notifies the grid.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Practices.Unity;
using GalaSoft.MvvmLight.Command;

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Collections;

using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System.Collections.ObjectModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        #region Fields
        private IUnityContainer _container;
        private IMessenger _messenger;
        private IDispatcherHelper _dispatcher;
        /// <summary>
        /// Read by ShowCreateButton, ShowCreateDropDown and ShowDeleteAndCreateButton; when false,
        /// all three of these properties report false.
        /// </summary>
        private bool _showDeleteAndCreateButton;
        private IWindowController _windowController;
        private Guid _createScriptID;
        private List<string> relatedTypes;
        private IEnvironment _environment;
        private IRSProxyItem  _parentItem;
        private IRSProxyItem _selectedItem;
        private IRSProxyItem _currentPart;
        private RSReferenceInfo _parentReference;
        private IRSProxyItem _selectedViewSetting;
        private Dictionary<Guid, string> typeHierarchy;
        private bool _hasSubTypes;
        private bool _hasParent;
        private ObservableCollection<GridViewDataColumn> _columns;
        private ObservableCollection<GridViewDataColumn> _columnsMany;
        private ILocalizationService _localizationService;
        #endregion

        #region Properties

        /// <summary>
        /// Reads the selection straight from the grid control in the bound view. The cast requires
        /// base.View to be a UI.View.GridView; any other view type throws InvalidCastException.
        /// </summary>
        public ObservableCollection<Object> SelectedItems { get { return ((UI.View.GridView)base.View).grdGridView.SelectedItems; } }
        public IEnvironment Environment { get { return _environment; } set { _environment = value; } }

        public IRSProxyItem ParentItem
        {
            get { return _parentItem; }
            set
            {
                // Compares by reference, so assigning the same instance again raises no notice and
                // does not re-check Connect.
                if (!Object.ReferenceEquals(_parentItem, value))
                {
                    _parentItem = value;

                    NotifyPropertyChanged(() => ParentItem);
                    // Connect must already be assigned before a parent is set, or this call throws
                    // NullReferenceException.
                    Connect.RaiseCanExecuteChanged();
                }
            }
        }

        public IRSProxyItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (!Object.ReferenceEquals(_selectedItem, value))
                {
                    _selectedItem = value;
                    // HasItemSelected and SelectedItemType are computed, not stored, so their
                    // bindings are told to re-read them here as well.
                    NotifyPropertyChanged(() => SelectedItem);
                    NotifyPropertyChanged(() => HasItemSelected);
                    NotifyPropertyChanged(() => SelectedItemType);
                }
            }
        }

        public IRSProxyItem SelectedItemType
        {
            get
            {
                // Looks up BaseType in the environment's model. The result does not depend on
                // SelectedItem, and is null when the model has no item with that ID.
                var metaItem = _environment.Model.GetItem(BaseType);

                if (metaItem != null)
                {
                    return metaItem;
                }
                else
                {
                    return null;
                }
            }
        }

        public IRSProxyItem CurrentPart
        {
            get { return _currentPart; }
            set
            {
                _currentPart = value;
                NotifyPropertyChanged(() => CurrentPart);
            }
        }

        public RangeObservableCollection<IRSProxyItem> Items
        {
            get { return _items; }
            // Replacing the collection raises a notice only for SelectedItemType; a notice for
            // Items is raised from the SelectedViewSetting setter.
            set
            {
                _items = value;
                NotifyPropertyChanged(() => SelectedItemType);
            }
        }

        public RSReferenceInfo ParentReference
        {
            get { return _parentReference; }
            set
            {
                if(! Object.ReferenceEquals(_parentReference, value))
                {
                    _parentReference = value;
                    NotifyPropertyChanged(() => ParentReference);
                    Connect.RaiseCanExecuteChanged();
                }
            }
        }

        public List<IRSProxyItem> GridViewSettings
        {
            get { return _gridViewSettings; }
            set
            {
                _gridViewSettings = value;

                // For a non-empty list the first entry becomes the selected view setting, which
                // loads it. An empty list leaves the current selection as it was.
                if (_gridViewSettings.Count > 0)
                {
                    SelectedViewSetting = _gridViewSettings.FirstOrDefault();
                }
            }
        }

        public IRSProxyItem SelectedViewSetting
        {
            get { return _selectedViewSetting; }
            // Has no equality check, so even assigning the same setting reloads it and raises all
            // three notices.
            set
            {
                _selectedViewSetting = value;

                // Loading comes before the notices so that the view reads CurrentViewID and Items
                // only after the new setting has been applied.
                LoadViewSetting(_selectedViewSetting);

                NotifyPropertyChangedGUI(() => SelectedViewSetting);
                NotifyPropertyChangedGUI(() => CurrentViewID);
                NotifyPropertyChangedGUI(() => Items);
            }
        }

        public bool HasSubTypes
        {
            get { return _hasSubTypes; }
            set
            {
                if (value != _hasSubTypes)
                {
                    _hasSubTypes = value;
                    NotifyPropertyChanged(() => HasSubTypes);
                }
            }
        }

        public bool HasParent
        {
            get { return _hasParent; }
            set
            {
                if (value != _hasParent)
                {
                    _hasParent = value;
                    NotifyPropertyChanged(() => HasParent);
                }
            }
        }

        public ObservableCollection<GridViewDataColumn> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        public ObservableCollection<GridViewDataColumn> ColumnsMany
        {
            get { return _columnsMany; }
            set { _columnsMany = value; }
        }

        public ObservableCollection<ColumnFilterDescriptor> FilterDescriptors { get; set; }

        public ObservableCollection<ColumnGroupDescriptor> GroupDescriptors { get; set; }

        public ObservableCollection<ColumnSortDescriptor> SortDescriptors { get; set; }

        public ObservableCollection<RSColumn> AllColumns { get; set; }

        public ObservableCollection<SubType> SubTypes { get; set; }

        public Guid BaseType { get; set; }

        public RelayCommand Create { get; set; }

        public RelayCommand Paste { get; set; }

        public RelayCommand Connect { get; set; }

        public RelayCommand CopyCurrentConfiguration { get; set; }

        public RelayCommand<IRSProxyItem> CopyGuidToClipboard { get; set; }

        public RelayCommand<IRSProxyItem> InformationPopup { get; set; }

        public RelayCommand<IRSProxyItem> Copy { get; set; }

        public RelayCommand<IRSProxyItem> ShowDetails { get; set; }

        public RelayCommand<IRSProxyItem> Delete { get; set; }

        public RelayCommand<IEnumerable<IRSProxyItem>> Save { get; set; }

        public RelayCommand<RSColumn> ToggleColumn { get; set; }

        public RelayCommand<SubType> CreateSubType { get; set; }

        public RelayCommand<GridViewAddingNewEventArgs> AddingNewItem { get; set; }


        public String BaseTypeIcon
        {
            get
            {
                // Each of the three checks guards the next one, so a missing parent, a missing
                // MetaEntities map or a map without BaseType all fall back to the default icon.
                if ((_parentItem != null) && (_parentItem.MetaEntities != null) && (_parentItem.MetaEntities.ContainsKey(BaseType)))
                {
                    // Builds a resource path named after the entity's ID; for an entity whose ID
                    // is G the result ends in "EntityIcons/G.png".
                    return "/RSPResource;component/Images/EntityIcons/" + _parentItem.MetaEntities[BaseType].ID.ToString() + ".png";
                }
                else
                {
                    return "/RSPResource;component/Images/EntityIcons/EntityFallBackIcon.png";
                }

            }
        }

        public bool ShowCreateButton
        {
            get
            {
                // Shows the single create button only when there are no subtypes;
                // ShowCreateDropDown covers the subtype case, so at most one of the two is true.
                return !HasSubTypes && _showDeleteAndCreateButton;
            }
        }



        public bool ShowCreateDropDown
        {
            get
            {
                return HasSubTypes && _showDeleteAndCreateButton;
            }
        }

        public bool ShowDeleteAndCreateButton
        {
            get
            {
                return _showDeleteAndCreateButton;
            }
        }

        public Guid SelectedView
        {
            set
            {
                // Write-only setter that picks a setting by its ID. An ID that is not in the list
                // is ignored and the current setting stays selected.
                var selectedViewSetting = _gridViewSettings.FirstOrDefault(x => x.ID == value);
                if (selectedViewSetting != null)
                {
                    SelectedViewSetting = selectedViewSetting;
                }
            }
        }

        public bool HasItemSelected
        {
            get
            {
                return SelectedItem != null;
            }
        }

        public bool HasReference
        {
            get
            {
                return ParentReference != null;
            }
        }

        public bool HasDirtyData
        {
            // Always reports true, whatever the grid contents are.
            get { return true; }
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Forwards to the longer constructor, passing null for the two arguments that sit between
        /// dataType and localizationService.
        /// </summary>
        public GridViewModel(IUnityContainer container, IEnvironment environment, IWindowController windowController, ILocalizationService localizationService, Guid dataType) :
            this(container, environment, windowController, dataType, null, null, localizationService)
        {

        }

        #endregion
    }
}
