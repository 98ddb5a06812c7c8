/*
 * Coordinates all tabbed top-level windows: it keeps the list of window models, picks the active
 * one, and sends navigation requests into tabs or popups of that window. At construction it builds
 * the main window model with a fixed start tab that cannot be closed. Unless only the web edition
 * is licensed, it also restores pinned tabs from local settings as shallow placeholders, whose
 * view models are built later by ResolveShallowTab. Navigation arrives as messenger
 * NavigateMessages or as routed NavigateEvents from RSNavigateLink controls, and both paths end in
 * Navigate, which hands the view model to the window service. Tab closing and pinned-tab saving
 * loop over every window model, and removing the main or last window shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Services;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel;
using DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using UnManaged;
using ViewModelBase = ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// The constructor stores this instance in static properties of Tab and ModalPopup, so those
    /// types call back into whichever manager was constructed last.
    /// </summary>
    public class TabbedWindowManager : ViewModelBase
    {
        IUnityContainer container;
        private ILog log;
        readonly IViewModelService viewModelService;
        private readonly IMessenger messenger;
        private readonly IEnvironment environment;
        private readonly IDispatcherHelper dispatcher;
        private readonly IWindowService windowService;
        private ISecurityService securityService;

        private readonly ILicenseHandler licenseHandler;
        /// <summary>
        /// When false, RemoveWindow only disposes and drops the window model, even when the last
        /// window goes, and never shuts the application down.
        /// </summary>
        public bool CanShutdownApplication { get; set; } = true;

        /// <summary>
        /// Order matters: Initialize adds the main window model first, index 0 is the fallback for
        /// GetActiveWindow, and ShowMainWindow shows the first entry.
        /// </summary>
        public List<TabbedWindowModel> TabbedWindowModels { get; set; } = new List<TabbedWindowModel>();
        private HotKey newTabHotkey;
        private HotKey closeTabHotkey;
        private HotKey closeTabHotkey2;
        private HotKey switchTabKey;
        public TabbedWindowManager(IUnityContainer container, 
            IMessenger messenger, 
            ISecurityService securityService, 
            IEnvironment environment, 
            IViewModelService viewModelService, 
            IDispatcherHelper dispatcher,
            IWindowService windowService, ILicenseHandler licenseHandler) : base(container)
        {
            this.container = container;
            this.log = container.Resolve<ILog>();
            this.viewModelService = viewModelService;
            this.dispatcher = dispatcher;
            this.windowService = windowService;
            this.securityService = securityService;
            this.licenseHandler = licenseHandler;
            this.container = container;
            this.messenger = messenger;
            this.environment = environment;
            // Both navigation entry points are registered before Initialize, and every service
            // field is assigned before it runs, because Initialize reads the environment, license
            // and view-model services.
            this.messenger.Register<NavigateMessage>(this, NavigateAction);
            EventManager.RegisterClassHandler(typeof(RSNavigateLink), RSNavigateLink.NavigateEvent, new RoutedEventHandler(OnNavigateEvent));
            this.Initialize();
            RegisterHotkeys();

            // These static hooks let tabs and modal popups reach this manager; a later instance
            // would overwrite them.
            Tab.TabbedWindowManager = this;
            ModalPopup.TabbedWindowManager = this;
            CloseModalCommand = new RelayCommand(CloseModal);
        }

        private void CloseModal()
        {
            // Only the modal of the selected tab in the active window is closed; the
            // null-conditional chain makes this a no-op when there is no modal, view model or
            // popup service.
            ActiveWindow.SelectedTab.CurrentModalWindow?.ViewModel?.PopupService?.CloseWindow();
        }

        public RelayCommand CloseModalCommand { get; }

        private void Initialize()
        {
            // The main window model is registered before any tab is added, so ActiveWindow, which
            // AddShallowTab relies on below, returns it as the single window.
            var mainWindow = container.Resolve<TabbedMainWindowModel>();
            mainWindow.IsMainWindow = true;
            this.AddNewWindow(mainWindow);

            // TerminalID is set before the first tab is built; if GetTerminalID fails, it becomes
            // Guid.Empty.
            environment.TerminalID = GetTerminalID();

            // In the web-only edition, the main tab shows the view model built for a fixed model
            // item instead of the start page, and pinned tabs are not restored. A failure is
            // logged and leaves the main window without a main tab.
            if (licenseHandler.OnlyWebEdition)
            {
                try
                {

                    var msg = new NavigateMessage();
                    msg.Destination = environment.Model.GetItem("c788eae5-e9a0-47e2-acbe-ecaefea82e74");
                    
                    var vm = viewModelService.GetViewModelFromNavigateMessage(msg);
                    vm.Wakeup();

                    Tab tab1 = new Tab()
                    {
                        Header = "RS Production",
                        ViewModel = vm,
                        Icon = "/RSPResource;component/Images/rsp-symbol-48x48.png",
                        IsMainTab = true,
                        CanClose = false, 
                        IsDragDisabled = false, 
                        IsPinned = true, 
                        CanTogglePin = false,
                        CanReplaceContent = false
                    };


                    // The second argument is the same flag that AddTab below forwards as
                    // navigateToDirectly.
                    mainWindow.AddTab(tab1, true);

                }
                catch (Exception e)
                {
                    log.UnhandledException(e, "Initialize");
                }
            }
            else
            {

                var vm1 = container.Resolve<StartPageViewModel>();
                // Unlike the web-edition tab, this start tab has dragging disabled; both are
                // pinned, closing is off, and pin toggling is off.
                Tab tab1 = new Tab()
                {
                    Header = "RS Production",
                    ViewModel = vm1,
                    Icon = "/RSPResource;component/Images/rsp-symbol-48x48.png",
                    IsMainTab = true, 
                    CanClose = false,
                    IsDragDisabled = true,
                    IsPinned = true, 
                    CanTogglePin = false,
                    CanReplaceContent = false
                };
                mainWindow.AddTab(tab1, true);
                // The start page gets its back-reference to the manager only after it has been
                // placed in the tab.
                vm1.TabbedWindowManager = this;


                try
                {
                    // PinnedTabs holds a JSON array of strings, and each string is itself a
                    // serialized PinnedTabSettings, exactly as SavePinnedTabs writes it from the
                    // windows' GetTabSettings.
                    if (environment.LocalSettings.Variables.ContainsKey("PinnedTabs"))
                    {
                        var stringSettings = environment.LocalSettings["PinnedTabs"];
                        if (!string.IsNullOrWhiteSpace(stringSettings))
                        {

                            var settings = JsonConvert.DeserializeObject<List<string>>(stringSettings);


                            foreach (var x in settings)
                            {
                                var s = JsonConvert.DeserializeObject<PinnedTabSettings>(x);
                                Guid ga;
                                // After the JSON round trip, Destination is no longer a Guid
                                // object. A value whose text parses as a Guid is stored back as a
                                // Guid, so later "is Guid" checks in Navigate and the model
                                // lookups treat it as one.
                                if (Guid.TryParse(s.Destination.ToString(), out ga))
                                {
                                    s.Destination = ga;
                                }


                                // Each entry becomes a placeholder tab in the active window, which
                                // here is the main window; its view model is created only when
                                // ResolveShallowTab runs.
                                AddShallowTab(s);
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    // One malformed entry stops the rest of the restore, but tabs added before it
                    // stay open.
                    log?.Error("Unable to load pinned tabs", e, "TabbedWindowManager::Initialize");
                }
            }

        }

        /// <summary>
        /// Operator-tool and big-screen clients keep the TerminalID already in the environment.
        /// Other clients use an ID derived from the data store's installation ID, creating a client
        /// entity if the model has none. Any exception is logged and yields Guid.Empty.
        /// </summary>
        private Guid GetTerminalID()
        {
            try
            {
                if (RSClientInformation.GetClientType() == DataRepositoryShared.RSEntityTypes.RSOperatorToolClient ||
                    RSClientInformation.GetClientType() == DataRepositoryShared.RSEntityTypes.RSBigScreenClient)
                {
                    return environment.TerminalID;
                }
                else
                {
                    var dataStore = this.environment.Container.Resolve<IDataStore>();
                    var installationID = RSClientInformation.GetClientID(dataStore.CurrentSettings.InstallationID);
                    var clientEntity = environment.Model.GetItem(installationID);
                    if (clientEntity == null)
                    {
                        // The new entity's ID is replaced with the installation-derived ID before
                        // saving, so the next GetItem lookup finds it instead of creating a
                        // duplicate.
                        clientEntity = environment.Model.CreateNew(RSClientInformation.GetClientType());
                        clientEntity.ID = installationID;
                        environment.Model.Save(clientEntity);
                    }

                    return clientEntity.ID;
                }
            }
            catch (Exception e)
            {
                log.UnhandledException(e, "GetTerminalID");
            }

            return Guid.Empty;
        }

        public void RegisterHotkeys()
        {
        }

        public void UnregisterHotkeys()
        {
        }

        /// <summary>
        /// The back-reference is set before the model joins the list, so the window model can reach
        /// the manager as soon as it is tracked.
        /// </summary>
        public void AddNewWindow(TabbedWindowModel tabbedWindowModel)
        {
            tabbedWindowModel.TabbedWindowManager = this;
            TabbedWindowModels.Add(tabbedWindowModel);
        }

        public void GenerateNewWindowModel(Tab tab, WindowBase referenceWindow)
        {
            // All window creation and sizing is done through the dispatcher helper's synchronized
            // invoke, so the popup is built on the UI thread even when the caller is not.
            dispatcher.InvokeSynchronized(() =>
            {
                var tabbedPopup = container.Resolve<TabbedPopupViewModel>();
                tabbedPopup.AddTab(tab, false);
                // The popup copies size and position from referenceWindow so it opens over it;
                // with null, it keeps its own defaults.
                if (referenceWindow != null)
                {
                    tabbedPopup.Window.Width = referenceWindow.Width;
                    tabbedPopup.Window.Height = referenceWindow.Height;
                    tabbedPopup.Window.Left = referenceWindow.Left;
                    tabbedPopup.Window.Top = referenceWindow.Top;
                }

                // The popup is shown, then tracked so GetActiveWindow and the close loops include
                // it, then focused.
                tabbedPopup.Show();
                this.AddNewWindow(tabbedPopup);
                tabbedPopup.Window.Focus();

            }, 60000);

        }

        public void ShowMainWindow()
        {
            if (TabbedWindowModels != null)
            {
                // Shows the first tracked model, which is the main window model because Initialize
                // adds it first.
                TabbedWindowModels.FirstOrDefault()?.Show();
            }
        }

        public void RemoveWindow(TabbedWindowModel tabbedWindowModel)
        {
            // The model is disposed before being dropped from the list. Shutdown follows when the
            // list becomes empty or when the removed model's exact type is TabbedMainWindowModel
            // (a subclass does not count). The manager's own Dispose runs first and closes the
            // remaining main-window views.
            tabbedWindowModel.Dispose();


            this.TabbedWindowModels.Remove(tabbedWindowModel);

            if (this.CanShutdownApplication)
            {
                if (TabbedWindowModels.Count == 0 || tabbedWindowModel.GetType() == typeof(TabbedMainWindowModel))
                {
                    Dispose();
                    System.Windows.Application.Current.Shutdown();
                }
            }

        }

        public void SavePinnedTabs()
        {
            // Settings from all windows are gathered in list order, and the PinnedTabs setting is
            // overwritten with a JSON array of those strings; an empty result stores "[]".
            var tabSettings = new List<string>();
            foreach (var tabbedWindowModel in this.TabbedWindowModels)
            {
                tabSettings.AddRange(tabbedWindowModel.GetTabSettings());
            }

            environment.LocalSettings["PinnedTabs"] = JsonConvert.SerializeObject(tabSettings);
        }

        /// <summary>
        /// With exactly one window, it is returned without checking IsActiveWindow. With several,
        /// the first flagged active wins, falling back to index 0. With none, null is returned. For
        /// example, with three windows and only the third active, the third is returned; with none
        /// active, the first is.
        /// </summary>
        public TabbedWindowModel GetActiveWindow()
        {

            if (this.TabbedWindowModels.Count == 1)
            {
                return this.TabbedWindowModels[0];
            }
            else
            {
                if (TabbedWindowModels.Any(x => x.IsActiveWindow))
                {
                    return TabbedWindowModels.FirstOrDefault(x => x.IsActiveWindow);
                }
                else
                    if (TabbedWindowModels.Count == 0)
                {
                    return null;
                }
                else
                {
                    return this.TabbedWindowModels[0];
                }
            }
        }

        /// <summary>
        /// Recomputed on every read, so two reads can return different windows if activation
        /// changes between them.
        /// </summary>
        public TabbedWindowModel ActiveWindow
        {
            get { return GetActiveWindow(); }
        }


        /// <summary>
        /// Acts only when the active window's view is a TabbedMainWindow that is itself active and
        /// Ctrl is held. Ctrl+T adds a default tab, Ctrl+W closes the selected tab when it may be
        /// closed, Ctrl+Tab moves to the next tab and Ctrl+Shift+Tab to the previous; other keys do
        /// nothing.
        /// </summary>
        private void HandleGlobalHotkey(HotKey key)
        {

            var window = ActiveWindow;

            // A missing active window, or one whose CanUseUI is false, suppresses every hotkey.
            if (window == null || !window.CanUseUI)
                return;

            if (window.View is TabbedMainWindow && ((TabbedMainWindow)window.View).IsActiveWindow && (key.KeyModifiers & KeyModifier.Ctrl) == KeyModifier.Ctrl)
            {
                if (key.Key == Key.T)
                {
                    window.AddNewDefaultTab();
                }
                else if (key.Key == Key.W)
                {
                    if (window.SelectedTab.CanClose)
                        window.CloseTab(window.SelectedTab);
                }
                else if (key.Key == Key.Tab)
                {
                    if ((key.KeyModifiers & KeyModifier.Shift) == KeyModifier.Shift)
                    {
                        window.GoToPreviousTab();
                    }
                    else
                    {
                        window.GoToNextTab();
                    }
                }
            }
        }

        public void CloseTab(Tab tab)
        {
            // Each window is asked to close the tab, and the list is copied first so changes to
            // TabbedWindowModels during the loop cannot break enumeration. The pinned-tab setting
            // is rewritten afterwards.
            foreach (var window in this.TabbedWindowModels.ToList())
            {
                window.CloseTab(tab);
            }

            SavePinnedTabs();
        }

        public void CloseTabsToTheRight(Tab originTab)
        {
            // Unlike CloseTab, neither this nor CloseAllUnpinnedTabs rewrites the pinned-tab
            // setting.
            foreach (var window in this.TabbedWindowModels.ToList())
            {
                window.CloseTabsToTheRight(originTab);
            }
        }

        public void CloseAllUnpinnedTabs(Tab originTab)
        {
            foreach (var window in this.TabbedWindowModels.ToList())
            {
                window.CloseAllUnpinnedTabs(originTab);
            }
        }

        private void OnNavigateEvent(object sender, RoutedEventArgs eventArgs)
        {
            // Translates the routed event into a NavigateMessage. A Guid item is handled here
            // through GetViewModelFromPage, with the model item's caption as the popup name, and
            // bypasses NavigateAction. Any other item goes through NavigateAction, with PageName
            // as the popup name.
            NavigateEventArgs e = (NavigateEventArgs)eventArgs;
            PageMenuItem item = new PageMenuItem();

            NavigateMessage msg = new NavigateMessage()
            {
                Destination = e.Item,
                Popup = e.NewWindow
            };

            if (e.Parameters is Dictionary<string, object>)
            {
                msg.Parameters = e.Parameters as Dictionary<string, object>;
            }

            // URLType may arrive boxed as an int or a PageType; both are stored as int, and any
            // other type leaves msg.URLType unset.
            if (e.URLType is Int32 || e.URLType is PageType)
            {
                msg.URLType = (int)e.URLType;
            }

            if (e.Item is Guid)
            {
                item.ViewType = (PageType)e.URLType;
                item.URL = e.Item.ToString();

                // The caption of the model item with this Guid becomes both the page title and the
                // popup name.
                item.Title = environment.Model.GetItem((Guid)e.Item).Caption;
                msg.PopupName = item.Title;
                msg.URLType = (int)item.ViewType;
                msg.Destination = item.URL;
                Navigate(viewModelService.GetViewModelFromPage(item, null, true, true, item.Parameters), msg);
                return;
            }
            else
            {
                if (e.PageName != null)
                    msg.PopupName = e.PageName.ToString();
            }

            NavigateAction(msg);
        }

        /// <summary>
        /// colorIcon decides where the path goes: Icon when true, IconPath when false, with the
        /// other property set empty. A navigation message gives the tab pinned settings so it can
        /// be saved and restored. If there is no active window, the tab is still built and returned
        /// but not shown anywhere.
        /// </summary>
        public Tab AddTab(string header, string iconpath, IViewModelBase vm, bool navigateToDirectly = false, NavigateMessage navigation = null, bool colorIcon = false)
        {
            Tab tab = new Tab();
            tab.Header = header;
            tab.Icon = colorIcon ? iconpath : string.Empty;
            tab.IconPath = colorIcon ? string.Empty : iconpath;
            tab.ViewModel = vm;

            tab.PinnedSettings = GetPinnedTabSettings(tab, navigation);

            ActiveWindow?.AddTab(tab, navigateToDirectly);
            return tab;
        }

        private PinnedTabSettings GetPinnedTabSettings(Tab tab, NavigateMessage msg)
        {
            // Returns null for a null message, a null destination, or a failure while building the
            // destination.
            if (msg == null)
            {
                return null;
            }

            var result = new PinnedTabSettings()
            {
                Compact = tab.IsCompact,
                Header = tab.Header,
                Icon = tab.Icon,
                IconPath = tab.IconPath,
                Parameters = msg.Parameters,
                URLType = msg.URLType
            };

            if (msg.Destination != null)
            {
                try
                {
                    // Proxy items are reduced to their ID, so the setting serializes to a Guid
                    // that Initialize can parse back rather than to the whole object.
                    if (msg.Destination is IRSProxyItem)
                    {
                        result.Destination = (msg.Destination as IRSProxyItem).ID;
                    }
                    else
                    {
                        result.Destination = msg.Destination;
                    }

                    return result;
                }
                catch (Exception e)
                {
                    log?.Error("Unable to serialize navigation", e, "TabbedWindowManager::GetSerializedNavigation");
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a placeholder tab that carries only the stored header, icons, compact flag and
        /// settings; it has no view model. isPinned defaults to true because restored tabs are
        /// pinned ones.
        /// </summary>
        private void AddShallowTab(PinnedTabSettings settings, bool isPinned = true)
        {
            var window = this.ActiveWindow;

            if (window != null)
            {
                var tab1 = new Tab()
                {
                    Header = settings.Header,
                    Icon = settings.Icon,
                    IconPath = settings.IconPath,
                    PinnedSettings = settings,
                    IsShallow = true,
                    IsCompact = settings.Compact,
                    IsPinned = isPinned

                };

                window.AddTab(tab1, false);
            }

        }

        /// <summary>
        /// Rebuilds a NavigateMessage from the stored settings and creates the view model on the
        /// dispatcher. After that, the tab may toggle its pin and is no longer shallow. A tab
        /// without PinnedSettings is left as it is.
        /// </summary>
        public void ResolveShallowTab(Tab tab)
        {
            if (tab.PinnedSettings != null)
            {
                var navMsg = new NavigateMessage()
                {
                    Destination = tab.PinnedSettings.Destination,
                    Parameters = tab.PinnedSettings.Parameters,
                    URLType = tab.PinnedSettings.URLType,
                };

                this.dispatcher.Invoke(() =>
                {
                    tab.ViewModel = viewModelService?.GetViewModelFromNavigateMessage(navMsg);
                    tab.ViewModel.Wakeup();
                    tab.CanTogglePin = true;
                    tab.IsShallow = false;
                });
            }
        }

        void Navigate(IViewModelBase viewModel, NavigateMessage msg)
        {
            // Nothing happens unless both a view model and an active window exist.
            var window = ActiveWindow;

            if (viewModel != null && window != null)
            {
                string iconpath = "";
                Guid gdid = Guid.Empty;
                // The destination kind decides the icon. A proxy item also supplies the popup name
                // when none is given. A Guid is looked up in the model, falling back to the Guid
                // itself. Text that parses as a Guid is looked up with the medium icon size.
                // Anything else is passed as text.
                if (msg.Destination is IRSProxyItem)
                {
                    if (String.IsNullOrWhiteSpace(msg.PopupName))
                    {
                        msg.PopupName = (msg.Destination as IRSProxyItem).ToString();
                    }


                    iconpath = IconHelper.GetRelevantIconPath(msg.Destination);
                }
                else if (msg.Destination is Guid)
                {
                    var destination = (environment.Model.GetItem((Guid)msg.Destination) ?? msg.Destination);
                    iconpath = IconHelper.GetRelevantIconPath(destination);
                }
                else if (msg.Destination != null && Guid.TryParse(msg.Destination.ToString(), out gdid))
                {
                    iconpath = IconHelper.GetRelevantIconPath(environment.Model.GetItem(gdid) ?? (object)gdid, IconHelper.Size.Medium);
                }
                else if (msg.Destination != null)
                {
                    iconpath = IconHelper.GetRelevantIconPath(msg.Destination.ToString());
                }


                // Only one operator-tools tab is kept: if any window already has one, that tab is
                // activated under the popup name, and the new view model is never shown or woken.
                if (viewModel.GetType() == typeof(ModernOperatorToolsViewModel))
                {
                    TabbedWindowModel tabbedWindowModel =
                        this.TabbedWindowModels.FirstOrDefault(x => x.HasOperatorToolsTab());
                    if (tabbedWindowModel != null)
                    {
                        tabbedWindowModel.ActivateOperatorToolsTab(msg.PopupName);
                        return;
                    }
                }

                // The last argument is the inverse of msg.Popup, so popup requests and in-window
                // requests are told apart by the window service.
                windowService.ShowViewPopup(viewModel, false, msg.PopupName, null, false, null, true, true, iconpath, 1366, 768, null, !msg.Popup);





                // The view model is woken only after being handed to the window service, and only
                // if it is not already awake.
                if (!viewModel.IsAwake)
                {
                    viewModel.Wakeup();
                }
            }


        }

        private void NavigateAction(NavigateMessage msg)
        {

            // Navigating to the start-page item activates the existing start page in the main
            // window model instead of creating a view model; First throws if no
            // TabbedMainWindowModel is tracked.
            if (msg != null && msg.Destination is IRSProxyItem && msg.Destination == environment.Model.GetItem(DataRepositoryShared.RSInstances.RSStartPage))
            {
                (this.TabbedWindowModels.First(x => x.GetType() == typeof(TabbedMainWindowModel)) as TabbedMainWindowModel).ActivateStartPage();
            }
            else
            {
                var viewModel = viewModelService?.GetViewModelFromNavigateMessage(msg);
                Navigate(viewModel, msg);
            }
        }

        public List<PinnedTabSettings> GetAllCurrentTabSettings()
        {
            // Flattens the settings of every window in list order into one list.
            return this.TabbedWindowModels.SelectMany(x => x.GetPinnedTabSettings()).ToList();
        }

        public bool SetBadge(IViewModelBase vm, bool badge)
        {
            // Stops at the first window whose SetBadge returns true and returns true; false means
            // no window accepted the badge.
            bool set = false;
            foreach (var x in this.TabbedWindowModels.ToList())
            {
                if (set)
                    break;
                set = x.SetBadge(vm, badge);
            }

            return set;
        }

        protected override void Dispose(bool disposing)
        {
            // Only views that are TabbedMainWindow instances are closed here; other views stay
            // open.
            foreach (var x in this.TabbedWindowModels.ToList())
            {
                (x.View as TabbedMainWindow)?.Close();
            }

            UnregisterHotkeys();
            base.Dispose(disposing);
        }

        private void TabbedWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            // Attached by ConvertWindowToTab; passes the closed window's data context to
            // RemoveWindow, which may shut the application down.
            RemoveWindow((sender as TabbedMainWindow).DataContext as TabbedWindowModel);
        }

        /// <summary>
        /// Moves the given shell window's size, position and state onto the active tabbed main
        /// window and subscribes to that window's Closed event. The shell window is then hidden,
        /// not closed. Nothing happens when the active window is not a TabbedMainWindow, and errors
        /// are logged.
        /// </summary>
        public void ConvertWindowToTab(ShellView window)
        {
            try
            {
                var tabbedWindowModel = this.ActiveWindow;

                if (tabbedWindowModel != null && tabbedWindowModel.View is TabbedMainWindow)
                {
                    var tabbedShellView = tabbedWindowModel.Window;

                    tabbedShellView.Width = window.Width;
                    tabbedShellView.Height = window.Height;
                    tabbedShellView.Left = window.Left;
                    tabbedShellView.Top = window.Top;
                    tabbedShellView.WindowState = window.WindowState;
                    tabbedShellView.Closed += TabbedWindow_Closed;
                    window.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to convert window to tab", e, "TabbedWindowModel::ConvertWindowToTab");
            }
        }
    }
}
