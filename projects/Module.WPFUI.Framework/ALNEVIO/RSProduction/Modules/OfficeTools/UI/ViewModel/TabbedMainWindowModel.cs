/*
 * Drives the tabbed main window. It builds the main menu from the menu service (empty for a
 * web-only license) and shows information and error messages from the messenger as the status
 * text. It rebuilds the menu when a license is loaded and keeps the highlighted menu item in step
 * with the selected tab. It opens menu destinations either by focusing a tab that is already open
 * or by sending a NavigateMessage. MenuItems, Tabs and the selected-item field are shared by these
 * paths, and licenseHandler must be set before the menu is first built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using Library.Logic;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Module.WPFUI.Framework.Services;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Implements TabbedWindowModel for TabbedMainWindow (Tabbed workflow).
    /// </summary>
    public class TabbedMainWindowModel : TabbedWindowModel
    {
        #region Private Fields
        private ILog log;
        private readonly IViewModelService viewModelService;
        private readonly IDispatcherHelper dispatcher;
        private readonly ISecurityService securityService;
        private readonly ILicenseHandler licenseHandler;

        private readonly IMenuService menuService;
        private readonly IUnityContainer container;
        private readonly IMessenger messenger;
        private readonly IEnvironment environment;

        /// <summary>
        /// Created lazily on the first read of MessageIndicator.
        /// </summary>
        private MessageIndicatorViewModel messageIndicator;

        private readonly ClientStatusViewModel clientStatusVM;
        #endregion

        #region Constructors

        public TabbedMainWindowModel(IUnityContainer container,
                      IMessenger messenger,
                      IEnvironment environment,
                      IViewModelService viewModelService,
                      IDispatcherHelper dispatcher,
                            ISecurityService securityService,
                      IMenuService menuService, ILicenseHandler licenseHandler)
            : base(container, messenger, environment, viewModelService, dispatcher, securityService)
        {
            this.container = container;
            log = container.Resolve<ILog>();
            this.viewModelService = viewModelService;
            // Tabs must exist before TabSelected is hooked up and before any menu highlight is
            // computed.
            Tabs = new ObservableCollection<Tab>();

            this.menuService = menuService;
            this.container = container;
            this.messenger = messenger;
            this.environment = environment;
            this.dispatcher = dispatcher;
            this.securityService = securityService;
            this.licenseHandler = licenseHandler;



            //Create commands
            OpenMessageHubCommand = new RelayCommand(OpenMessageHub);



            // Resolves the "RSSearch" registration and passes true to its fetchDefaultSections
            // constructor parameter.
            this.RSStartViewModel = container.Resolve<RSStartViewModel>("RSSearch", new ParameterOverride("fetchDefaultSections", true));

            clientStatusVM = container.Resolve<ClientStatusViewModel>();
            clientStatusVM.CollapseWhenOK = true;
            // Information and error messages both end up in StatusMessage, so the latest message
            // of either kind replaces the previous one.
            this.messenger.Register<InformationMessage>(this, ShowInformationAction);
            this.messenger.Register<ErrorMessage>(this, ShowErrorAction);
            this.messenger.Register<LicenseLoadedMessage>(this, ReloadMenuAction);
            // A web-only license hides the menu toggle, and GetMenuitems then returns an empty
            // list.
            ShowMenuToggleButton = !licenseHandler.OnlyWebEdition;
            MenuItems = new ObservableCollection<IRSProxyItem>(GetMenuitems());
            this.TabSelected += TabbedMainWindowModel_TabSelected;
        }



        /// <summary>
        /// Returns a new empty list for a web-only license, otherwise the menu service's main
        /// items.
        /// </summary>
        private List<IRSProxyItem> GetMenuitems()
        {
            if (licenseHandler.OnlyWebEdition)
                return new List<IRSProxyItem>();

            return menuService.GetMainMenuItems();
        }

        /// <summary>
        /// Clears and refills the existing MenuItems collection rather than replacing it, so
        /// bindings to it keep working. An open settings tab is closed and the settings item is
        /// requested again through the normal navigation path.
        /// </summary>
        private void ReloadMenuAction(LicenseLoadedMessage obj)
        {
            MenuItems.Clear();
            MenuItems.AddRange(GetMenuitems());
            if (Tabs.Where(x => x.Header == SettingsMenu.Caption).Any())
            {
                Tabs.Where(x => x.Header == SettingsMenu.Caption).FirstOrDefault().CloseTab();
                MainMenuSelectionChangedAction(SettingsMenu, false, false);
            }          
            
            ShowMenuToggleButton = !licenseHandler.OnlyWebEdition;
            // The IsPaneOpen getter already forces false for web-only, but setting it here raises
            // the change notification.
            IsPaneOpen = !licenseHandler.OnlyWebEdition;
        }

        private void TabbedMainWindowModel_TabSelected(object sender, TabEventArgs e)
        {
            UpdateSelectedMenuItem();
        }
        #endregion //Constructors

        #region Public Members
        /// <summary>
        /// With installation ID 42 this yields "RS Production - 42".
        /// </summary>
        public string Header
        {
            get
            {
                string instanceCaption = "RS Production - {0}";
                return string.Format(instanceCaption, environment.Installation.InstallationID);
            }
        }

        /// <summary>
        /// For user "anna", ID 42 and caption "Main" this gives "anna @ 42 - Main".
        /// </summary>
        public string InstallationUser
        {
            get
            {
                return $"{environment.CurrentUser} @ {InstallationNumber}";
            }
        }
        public string InstallationNumber
        {
            get
            {
                string instance = "{0} - {1}";
                return string.Format(instance, environment.Installation.InstallationID, environment.Installation.Caption);
            }
        }
        public string Version
        {
            get { return Utils.TypeHelper.GetFullNickname() + " - " + Utils.TypeHelper.GetFullVersion(); }
        }

        public MessageIndicatorViewModel MessageIndicator
        {
            get
            {
                if (messageIndicator == null)
                {
                    messageIndicator = container.Resolve<MessageIndicatorViewModel>();
                }

                return messageIndicator;
            }
        }
        public RSStartViewModel RSStartViewModel { get; set; }

        private void ShowErrorAction(ErrorMessage message)
        {
            StatusMessage = message.Message;
        }

        private void ShowInformationAction(InformationMessage message)
        {
            StatusMessage = message.Message;
        }

        /// <summary>
        /// Null-conditional, so a missing client status view model yields null instead of throwing.
        /// </summary>
        public IView ClientStatusView => clientStatusVM?.View;
        

        /// <summary>
        /// Looked up from the environment model on every read; ReloadMenuAction matches tabs
        /// against its caption.
        /// </summary>
        public IRSProxyItem SettingsMenu => environment.Model.GetItem("c788eae5-e9a0-47e2-acbe-ecaefea82e74");

        /// <summary>
        /// Goes through MainMenuSelectionChangedAction, so an already open tab with the same
        /// caption is focused instead of opened again.
        /// </summary>
        private void OpenMessageHub()
        {
            MainMenuSelectionChangedAction(environment.Model.GetItem("4a7dbd17-2222-4101-a148-f076f29bcb31")); 
        }

        public RelayCommand OpenMessageHubCommand { get; private set; }



        /// <summary>
        /// Hides the base method with new, so the menu highlight is refreshed only when this is
        /// called through a TabbedMainWindowModel reference. A call through the base type skips it.
        /// </summary>
        public new void UpdateSelectedTab(string header, string iconPath, IViewModelBase viewModel, PinnedTabSettings pinnedTabSettings)
        {
            base.UpdateSelectedTab(header, iconPath, viewModel, pinnedTabSettings);
            UpdateSelectedMenuItem();
        }

        /// <summary>
        /// Specifies whether this model should act as Main Window of the application.
        /// </summary>
        public bool IsMainWindow { get; set; }

        /// <summary>
        /// Raises the change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool SettingsTabOpen
        {
            get { return settingsTabOpen; }
            set { settingsTabOpen = value; NotifyPropertyChanged("SettingsTabOpen"); }
        }

        /// <summary>
        /// Sets the highlighted menu item from the selected tab. The main tab maps to the start
        /// page item; the settings caption sets SettingsTabOpen and leaves nothing highlighted; any
        /// other tab is matched by caption in the flattened menu tree; no selected tab gives null.
        /// The field is written directly with an explicit notification, bypassing the setter's
        /// equality check.
        /// </summary>
        private void UpdateSelectedMenuItem()
        {
            foreach (var item in MenuItems)
            {
                selectedMainMenuItem = item;
                NotifyPropertyChanged("SelectedMainMenuItem");
            }

            selectedMainMenuItem = null;
            NotifyPropertyChanged("SelectedMainMenuItem");
            SettingsTabOpen = false;

            if (SelectedTab != null)
            {
                if (SelectedTab.IsMainTab)
                {
                    selectedMainMenuItem = MenuItems.FirstOrDefault(x => x.ID == RSInstances.RSStartPage);
                    NotifyPropertyChanged("SelectedMainMenuItem");
                }
                else if (SelectedTab.Header == environment.Model.GetItem(RSInstances.RSSettingsMenuItem).Caption)
                {
                    SettingsTabOpen = true;
                }
                else
                {
                    // Top-level items come first in the flattened list, so a top-level caption
                    // wins over a child with the same caption.
                    selectedMainMenuItem = GetAllMenuItems(MenuItems.ToList()).FirstOrDefault(x => SelectedTab.Header == x.Caption);
                    NotifyPropertyChanged("SelectedMainMenuItem");
                }
            }
            else
            {
                selectedMainMenuItem = null;
                NotifyPropertyChanged("SelectedMainMenuItem");
            }

        }

        /// <summary>
        /// Returns the given items followed by their descendants, recursing through ChildMenus.
        /// dynamic defers the ChildMenus lookup to run time, so an item type without that member
        /// throws there. An empty ChildMenus ends the recursion.
        /// </summary>
        private List<IRSProxyItem> GetAllMenuItems(IEnumerable<IRSProxyItem> menuItems)
        {
            var all = menuItems.ToList();

            foreach (dynamic item in menuItems)
            {
                all.AddRange(GetAllMenuItems(item.ChildMenus));
            }

            return all;
        }
        #endregion //Public Members

        /// <summary>
        /// Disposes each tab's view model before the base cleanup, whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var tab in Tabs)
            {
                if (tab.ViewModel != null)
                    tab.ViewModel.Dispose();
            }

            base.Dispose(disposing);
        }
        
            

        public ObservableCollection<IRSProxyItem> MenuItems { get; set; }

        

        private bool showMenuToggleButton;
        /// <summary>
        /// Notifies only on an actual change.
        /// </summary>
        public bool ShowMenuToggleButton
        {
            get { return showMenuToggleButton; }
            set
            {
                if (showMenuToggleButton != value)
                {
                    showMenuToggleButton = value;
                    NotifyPropertyChanged(() => ShowMenuToggleButton);
                }
            }
        }

        private bool isPaneOpen = true;
        /// <summary>
        /// The getter reports false for a web-only license whatever is stored; the stored value is
        /// kept and returned again once the license allows it.
        /// </summary>
        public bool IsPaneOpen
        {
            get
            {
                if (licenseHandler.OnlyWebEdition)
                    return false;

                return isPaneOpen;
            }
            set
            {
                if (isPaneOpen != value)
                {
                    isPaneOpen = value;
                    NotifyPropertyChanged(() => IsPaneOpen);
                }
            }
        }

        private object selectedMainMenuItem;
        private bool settingsTabOpen;
        private string statusMessage;

        public object SelectedMainMenuItem
        {
            get { return selectedMainMenuItem; }
            set
            {
                // The dynamic cast makes != bind at run time to the stored item's type, so an
                // operator overloaded on that type is used instead of plain reference comparison.
                if ((dynamic)selectedMainMenuItem != value)
                {
                    selectedMainMenuItem = value;
                    NotifyPropertyChanged(() => SelectedMainMenuItem);
                }
            }
        }

        /// <summary>
        /// Set only by the messenger handlers in this class.
        /// </summary>
        public string StatusMessage
        {
            get { return statusMessage; }
            private set
            {
                statusMessage = value;
                NotifyPropertyChanged("StatusMessage");
            }
        }

        /// <summary>
        /// Without Shift, Ctrl or openNew, the first tab that has a view model and the same caption
        /// is selected, the window is focused, and nothing is sent. Otherwise a NavigateMessage
        /// with URLAction.New always goes out, so Ctrl-clicking an item whose tab is open yields a
        /// second tab.
        /// </summary>
        public void MainMenuSelectionChangedAction(IRSProxyItem parameter, bool openNew = false, bool popup = false)
        {
            
            if (!(((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) || openNew)))
            {

                //Check that tab isn't already open
                var foundTab = Tabs.FirstOrDefault(x => x.HasViewModel && x.Header == parameter.Caption);
                if (foundTab != null)
                {
                    SelectedTab = foundTab;
                    ((View as RadTabbedWindow)).Focus();
                    return;
                }
            }

            
            messenger.Send(new NavigateMessage()
            {
                Destination = parameter,
                URLType = URLAction.New,
                Popup = popup
            });
        }

        internal void ActivateStartPage()
        {
            // First throws InvalidOperationException if no main tab exists, so at least one main
            // tab must be present.
            SelectedTab = Tabs.First(x => x.IsMainTab);
            ((View as TabbedMainWindow)).Focus();
        }
    }
}
