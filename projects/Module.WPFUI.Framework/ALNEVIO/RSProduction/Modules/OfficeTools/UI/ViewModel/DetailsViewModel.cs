using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Microsoft.Practices.Unity;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// ViewModel class for Details.xaml. Handles its logic.
    /// </summary>
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        #region Props
        
        private IEnvironment _environment;
        private IWindowController _windowController;
        private IRSProxyItem _parentItem;
        private RSReferenceInfo _parentReference;
        /// <summary>
        /// Get the caption of the item
        /// </summary>
        public string Caption
        {
            get
            {
                // With no item open this returns an empty caption rather than null, so bindings
                // always get a string.
                return this.CurrentItem != null ? this.CurrentItem.Caption : "";
            }
        }

        /// <summary>
        /// Means that the dialog is about to close
        /// </summary>
        private bool _closing;

        /// <summary>
        /// Get the custom references for the current view settings
        /// </summary>
        public List<object> CustomReferences { get; set; }
        /// <summary>
        /// Get the custom pages for the current view settings
        /// </summary>
        public List<object> Pages { get; set; }
        /// <summary>
        /// Get a dictionary with the categorized properties as keys and the fields in that category as values
        /// </summary>
        public Dictionary<string, List<object>> CategorizedFields { get; set; }
        /// <summary>
        /// Does the item use a view setting?
        /// </summary>
        public bool UseViewSetting
        {
            get
            {
                // This reads DetailViewSettings without a null check, so the list has to be
                // assigned before the view binds to this property.
                return this.DetailViewSettings.Count > 0;
            }
        }
        /// <summary>
        /// Should the box with the view settings be displayed (if there is only one view setting, there is no need to display it)
        /// </summary>
        public bool ShowViewSettingsBox
        {
            get
            {
                // With exactly one setting this is false while UseViewSetting is true. The single
                // setting is still applied, but the selection box stays hidden.
                return this.DetailViewSettings.Count > 1;
            }
        }

        /// <summary>
        /// Command connected to the "save" button
        /// </summary>
        public RelayCommand Save { get; set; }

        /// <summary>
        /// Command connected to the "save and close" button
        /// </summary>
        public RelayCommand SaveAndClose { get; set; }

        /// <summary>
        /// Command connected to the "save and create" button
        /// </summary>
        public RelayCommand SaveAndCreate { get; set; }

        /// <summary>
        /// Command connected to the "delete" button
        /// </summary>
        public RelayCommand Delete { get; set; }

        /// <summary>
        /// Command connected to the "close" button
        /// </summary>
        public RelayCommand Close { get; set; }

        /// <summary>
        /// Command connected to the "copy guid" button
        /// </summary>
        public RelayCommand CopyGuid { get; set; }

        /// <summary>
        /// Command connected to the "get item" button. Refreshed the item
        /// </summary>
        public RelayCommand GetItem { get; set; }

        /// <summary>
        /// Command to export current item
        /// </summary>
        public RelayCommand Export { get; set; }

        /// <summary>
        /// Command to open the definition of the type of the item
        /// </summary>
        public RelayCommand OpenDefinition { get; set; }

        /// <summary>
        /// Command to open the list of the type of the item
        /// </summary>
        public RelayCommand OpenList { get; set; }

        /// <summary>
        /// The view setting that is used to open the item
        /// </summary>
        private IRSProxyItem _selectedViewSetting;

        /// <summary>
        /// Get or set the view setting that should be used to open that item.
        /// Will load the selected view setting on the item.
        /// After this, it will notify that view settings has been changed.
        /// </summary>
        public IRSProxyItem SelectedViewSetting
        {
            get
            {
                return this._selectedViewSetting;
            }
            set
            {
                this._selectedViewSetting = value;
                // Loading the chosen view setting comes first, because the categories and custom
                // references rebuilt in the next two lines are read from the view setting that is
                // now loaded. If the order is changed, they are built from the previous setting.
                this.LoadViewSetting(this._selectedViewSetting);
                this.InitializeCategories(this.CurrentItem);
                this.InitializeCustomReferences();
                // Listeners hear about the change only after categories and references have been
                // rebuilt, so a view that reacts to it reads data that already fits the new
                // setting.
                this.NotifyPropertyChangedGUI(() => this.SelectedViewSetting);
            }
        }

        /// <summary>
        /// Decides if the delete and create button shall be visible or not.
        /// Depends on if the item is a new item or an existing one
        /// </summary>
        private bool _showDeleteAndCreateButton;
        /// <summary>
        /// Get if the delete and create button should be visible or not.
        /// </summary>
        public bool ShowDeleteAndCreateButton
        {
            get
            {
                return this._showDeleteAndCreateButton;
            }
        }

        /// <summary>
        /// Get or set the avaliable view settings for the item.
        /// Will select the first avaliable view setting as selected view setting.
        /// </summary>
        public List<IRSProxyItem> DetailViewSettings 
        { 
            get
            {
                return this._detailViewSettings;
            }
            set
            {
                this._detailViewSettings = value;
                // An empty list leaves the current selection as it is, so no view setting gets
                // loaded. A null list would throw here, because Count is read without a null
                // check.
                if (this._detailViewSettings.Count > 0)
                {
                    // The setter of SelectedViewSetting is used instead of the field so that the
                    // first setting is loaded at once. For example, a list of three settings loads
                    // the first one, and the box for choosing between them is shown.
                    this.SelectedViewSetting = this._detailViewSettings.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Get the collection that contains the main item for the dialog.
        /// This collection will define the data context for most of the UI elements in the view
        /// </summary>
        public ObservableCollection<IRSProxyItem> Items
        {
            get
            {
                return this._items;
            }
        }

        /// <summary>
        /// Get or set the current item that is opened
        /// </summary>
        private IRSProxyItem _currentItem;

        /// <summary>
        /// Get or set the current item that is opened
        /// </summary>
        public IRSProxyItem CurrentItem
        {
            get
            {
                return this._currentItem;
            }
            set
            {
                // Setting the same item again sends no notifications. Caption and CurrentItemType
                // are computed from the current item, so they are announced here because they have
                // no setters of their own.
                if (this._currentItem != value)
                {
                    this._currentItem = value;
                    this.NotifyPropertyChanged(() => this.CurrentItem);
                    this.NotifyPropertyChanged(() => this.Caption);
                    this.NotifyPropertyChanged(() => this.CurrentItemType);
                }
            }
        }

        /// <summary>
        /// Current part when there are multiple parts in data source
        /// </summary>
        private IRSProxyItem _currentPart;

        /// <summary>
        /// Current part when there are multiple parts in data source
        /// </summary>
        public IRSProxyItem CurrentPart
        {
            get
            {
                return this._currentPart;
            }
            set
            {
                this._currentPart = value;
                // The part is passed on only to reference panes that are GridViewModel instances.
                // Other pane types in References are left unchanged.
                foreach(IViewModelBase vm in this._references)
                {
                    GridViewModel gridViewModel = vm as GridViewModel;
                    if (gridViewModel != null)
                    {
                        gridViewModel.CurrentPart = value;
                    }
                }
                // Listeners are notified only after every grid pane already holds the new part, so
                // a handler that reads the panes sees them in step with this value.
                this.NotifyPropertyChanged(() => this.CurrentPart);
            }
        }

        /// <summary>
        /// Get the type definition of the current item. (What type does it have)
        /// </summary>
        public IRSProxyItem CurrentItemType
        {
            get
            {
                // This looks up the type through the environment model every time it is read,
                // using the item's EntityTypeID. Nothing is cached, so it follows whichever item
                // is current.
                return this._currentItem != null ?  this._environment.Model.GetItem(this._currentItem.EntityTypeID) : null;
            }
        }

        /// <summary>
        /// Get the list with all categories on the item
        /// </summary>
        public List<string> Categories
        {
            get { return this._categories; }
        }

        /// <summary>
        /// Get or set if the item is a new item or an existing one
        /// Will affect visibility to some UI elements
        /// ("Create and save" and "Create" will not be visible if this is set to false)
        /// </summary>
        private bool _newItem;
        /// <summary>
        /// Get or set if the item is a new item or an existing one
        /// Will affect visibility to some UI elements
        /// ("Create and save" and "Create" will not be visible if this is set to false)
        /// </summary>
        public bool NewItem
        {
            get
            {
                return this._newItem;
            }
            set
            {
                // Setting this raises no change notification, so it should be set before the view
                // binds to it.
                this._newItem = value;
            }
        }

        /// <summary>
        /// Get a collection contains a pane for every many to many reference on the CurrentItem.
        /// </summary>
        public ObservableCollection<IViewModelBase> References
        {
            get { return this._references; }
        }

        /// <summary>
        /// Get the unity container
        /// </summary>
        private IUnityContainer _container;

        /// <summary>
        /// Get the unity container
        /// </summary>
        public IUnityContainer Container
        {
            get { return this._container; }
        }

        private object _senderUserControl;
        private ILocalizationService _localizationService;

        public bool IsDeveloper
        {
            get
            {
                // The group collection is cast straight to RSReferenceCollectionBase, so a
                // different runtime type throws an InvalidCastException rather than returning
                // false. The result is true when any group's ID equals developerUserGroupID.
                return ((RSReferenceCollectionBase)this._environment.CurrentUser.Groups).Any(x => x.ID == developerUserGroupID);
            }
        }
        #endregion

        #region ctor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="item"></param>
        /// <param name="localizationService"></param>
        public DetailsViewModel(IUnityContainer container, IRSProxyItem item, ILocalizationService localizationService)
            : this(container, item, false, null, null, localizationService, null)
        {
        }

        #endregion
    }
}
