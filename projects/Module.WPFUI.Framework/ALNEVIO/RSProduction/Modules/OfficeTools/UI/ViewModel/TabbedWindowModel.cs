/*
 * Tab wraps one view model and its view as an item of a tabbed window, and TabbedWindowModel owns
 * the ordered Tabs collection, the selected tab and the window's tab events. Tab commands forward
 * to a static TabbedWindowManager shared by every Tab instance, which is also asked to save pinned
 * tabs after each pin or compact toggle. Each tab acts as the popup service of its view model, and
 * while the selected tab has modal popups open, CanUseUI is false. Selecting a tab puts the
 * previous view model to sleep and wakes the new one. Closing a tab removes it, disposes its view
 * model and closes the window when none remain.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Services;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    // Implements IPopupService to be able to inject itself
    public class Tab : PropertyChangedBase, IPopupService
    {
        /// <summary>
        /// Shared by every Tab instance. The commands and close methods forward to it and do
        /// nothing while it is null, except CloseWindow, which needs it and its ActiveWindow to be
        /// set.
        /// </summary>
        public static TabbedWindowManager TabbedWindowManager { get; set; }

        private bool canClose = true;
        private string header;
        private bool isCompact = false;
        private bool isPinned = false;
        private bool canTogglePin = true;
        private bool showPin = true;
        private bool badgeActive = false;
        private bool canReplaceContent = true;
        private bool showCloseButton = true;
        private string iconPath;
        private IView view;
        private IViewModelBase viewModel;
        private bool isShallow;
        private PinnedTabSettings pinnedSettings;
        private bool isDragDisabled;

        public RelayCommand TogglePinCommand { get; }

        public RelayCommand ToggleCompactCommand { get; }

        public RelayCommand CloseUnpinnedTabsCommand { get; }

        public RelayCommand CloseTabsToTheRightCommand { get; }

        public RelayCommand CloseTabCommand { get; }

        /// <summary>
        /// Modal popups opened through this tab as IPopupService; the last entry is
        /// CurrentModalWindow.
        /// </summary>
        public ObservableCollection<ModalPopup> ModalWindows { get; set; } = new ObservableCollection<ModalPopup>();

        /// <summary>
        /// Each command just calls the matching method and has no can-execute condition.
        /// </summary>
        public Tab()
        {
            this.ToggleCompactCommand = new RelayCommand(() => { this.ToggleCompact(); });
            this.CloseTabCommand = new RelayCommand(() => { this.CloseTab(); });
            this.CloseTabsToTheRightCommand = new RelayCommand(() => { this.CloseTabsToTheRight(); });
            this.CloseUnpinnedTabsCommand = new RelayCommand(() => { this.CloseAllUnpinnedTabs(); });
            this.TogglePinCommand = new RelayCommand(() => { this.TogglePin(); });
        }

        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                if (value != this.header)
                {
                    this.header = value;
                    NotifyPropertyChanged(nameof(this.Header));
                }
            }
        }

        public IView View
        {
            get
            {
                return this.view;
            }
            set
            {
                if (value != this.view)
                {
                    this.view = value;
                    NotifyPropertyChanged(nameof(this.View));
                }
            }
        }


        public bool HasViewModel
        {
            get { return this.ViewModel != null; }
        }

        /// <summary>
        /// Assigning a view model makes this tab its popup service and takes the tab's View from
        /// it, so the view model must already expose its view. The previous view model is not
        /// disposed here; UpdateSelectedTab and CloseTab do that.
        /// </summary>
        public IViewModelBase ViewModel
        {
            get
            {
                return this.viewModel;
            }
            set
            {
                if (value != this.viewModel)
                {
                    this.viewModel = value;
                    this.viewModel.PopupService = this;
                    this.View = this.viewModel.View;
                    NotifyPropertyChanged(nameof(this.ViewModel));
                }
            }
        }

        public bool CanClose
        {
            get
            {
                return this.canClose;
            }
            set
            {
                if (value != this.canClose)
                {
                    this.canClose = value;
                    NotifyPropertyChanged(nameof(this.CanClose));
                }
            }
        }

        /// <summary>
        /// The pin can be toggled only when the flag is set and the tab is either pinned already or
        /// has PinnedSettings. For example, a tab with no settings reports false even when the flag
        /// is true.
        /// </summary>
        public bool CanTogglePin
        {
            get
            {
                return this.canTogglePin && (this.isPinned || this.pinnedSettings != null);
            }
            set
            {
                if (value != this.canTogglePin)
                {
                    this.canTogglePin = value;
                    NotifyPropertyChanged(nameof(this.CanTogglePin));
                }
            }
        }

        /// <summary>
        /// The getter is derived, not stored: it is true only for an unpinned tab whose pin can be
        /// toggled, so the pin button disappears once the tab is pinned.
        /// </summary>
        public bool ShowPin
        {
            get
            {
                return !IsPinned && this.CanTogglePin;
            }
            set
            {
                if (value != this.showPin)
                {
                    this.showPin = value;
                    NotifyPropertyChanged(nameof(this.ShowPin));
                }
            }
        }

        public bool BadgeActive
        {
            get
            {
                return this.badgeActive;
            }
            set
            {
                if (value != this.badgeActive)
                {
                    this.badgeActive = value;
                    NotifyPropertyChanged(nameof(this.BadgeActive));
                }
            }
        }

        public bool IsCompact
        {
            get
            {
                return this.isCompact;
            }
            set
            {
                if (value != this.isCompact)
                {
                    this.isCompact = value;
                    NotifyPropertyChanged(nameof(this.IsCompact));
                    NotifyPropertyChanged(nameof(this.ShowPin));
                    NotifyPropertyChanged(nameof(this.CanClose));
                    NotifyPropertyChanged(nameof(this.ShowCloseButton));
                }
            }
        }

        public bool IsPinned
        {
            get
            {
                return this.isPinned;
            }
            set
            {
                if (value != this.isPinned)
                {
                    this.isPinned = value;
                    // Notifications are sent synchronously through the application dispatcher, so
                    // the setter can be called off the UI thread. The derived properties that read
                    // IsPinned are refreshed along with CanClose.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NotifyPropertyChanged(nameof(this.IsPinned));
                        NotifyPropertyChanged(nameof(this.CanTogglePin));
                        NotifyPropertyChanged(nameof(this.ShowPin));
                        NotifyPropertyChanged(nameof(this.ShowCloseButton));
                        NotifyPropertyChanged(nameof(this.CanClose));
                    });
                }
            }
        }

        public bool IsDragDisabled
        {
            get
            {
                return this.isDragDisabled;
            }
            set
            {
                if (value != this.isDragDisabled)
                {
                    this.isDragDisabled = value;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NotifyPropertyChanged(nameof(this.IsDragDisabled));
                    });
                }
            }
        }

        /// <summary>
        /// A close button shows only when it is enabled, closing is allowed and the tab is not
        /// pinned.
        /// </summary>
        public bool ShowCloseButton
        {
            get
            {
                return this.showCloseButton && this.CanClose && !this.IsPinned;
            }
            set
            {
                if (this.showCloseButton != value)
                {
                    this.showCloseButton = value;
                    NotifyPropertyChanged(nameof(this.ShowCloseButton));
                }
            }
        }

        public bool CanReplaceContent
        {
            get
            {
                return this.canReplaceContent;
            }
            set
            {
                if (value != this.canReplaceContent)
                {
                    this.canReplaceContent = value;
                    NotifyPropertyChanged(nameof(this.CanReplaceContent));
                }
            }
        }

        public string IconPath
        {
            get
            {
                return this.iconPath;
            }
            set
            {
                if (value != this.iconPath)
                {
                    this.iconPath = value;
                    NotifyPropertyChanged(nameof(this.IconPath));
                }
            }
        }

        /// <summary>
        /// Main tabs are left out of GetTabSettings even when pinned.
        /// </summary>
        public bool IsMainTab { get; set; } = false;

        public object Icon { get; set; } = null;

        public bool IsShallow
        {
            get
            {
                return this.isShallow;
            }
            set
            {
                if (this.isShallow != value)
                {
                    this.isShallow = value;
                    NotifyPropertyChanged(nameof(this.IsShallow));
                }
            }
        }

        public PinnedTabSettings PinnedSettings
        {
            get
            {
                return this.pinnedSettings;
            }
            // CanTogglePin reads these settings, so it is refreshed here together with the pin and
            // close-button bindings.
            set
            {
                if (this.pinnedSettings != value)
                {
                    this.pinnedSettings = value;
                    NotifyPropertyChanged(nameof(this.CanTogglePin));
                    NotifyPropertyChanged(nameof(this.ShowCloseButton));
                    NotifyPropertyChanged(nameof(this.ShowPin));
                }
            }
        }

        /// <summary>
        /// The manager is asked to save because GetTabSettings writes IsCompact into each pinned
        /// tab's stored settings.
        /// </summary>
        public void ToggleCompact()
        {
            this.IsCompact = !this.IsCompact;
            TabbedWindowManager?.SavePinnedTabs();
        }

        /// <summary>
        /// Saving after each toggle keeps the persisted pinned set in step with IsPinned.
        /// </summary>
        public void TogglePin()
        {
            this.IsPinned = !this.IsPinned;
            TabbedWindowManager?.SavePinnedTabs();
        }

        public void CloseTab()
        {
            TabbedWindowManager?.CloseTab(this);
        }

        public void CloseTabsToTheRight()
        {
            TabbedWindowManager?.CloseTabsToTheRight(this);
        }

        public void CloseAllUnpinnedTabs()
        {
            TabbedWindowManager?.CloseAllUnpinnedTabs(this);
        }

        /// <summary>
        /// Closes this tab through the manager and runs the after-close callback. It then makes the
        /// active window re-read CanUseUI and refreshes the ModalWindows and CurrentModalWindow
        /// bindings.
        /// </summary>
        public void CloseWindow()
        {
            this.CloseTab();
            this.AfterCloseWindow?.Invoke();
            TabbedWindowManager.ActiveWindow.NotifyPropertyChanged(nameof(TabbedWindowModel.CanUseUI));
            this.NotifyPropertyChanged(nameof(this.ModalWindows));
            this.NotifyPropertyChanged(nameof(this.CurrentModalWindow));
        }

        public bool DisposeOnClose { get; set; }

        public Action AfterCloseWindow { get; set; }

        /// <summary>The window of the active tab.</summary>
        public object Window => TabbedWindowManager?.ActiveWindow?.View;

        /// <summary>
        /// Null when no modal popup is open; otherwise the most recently added popup.
        /// </summary>
        public ModalPopup CurrentModalWindow { get { return this.ModalWindows.LastOrDefault(); } }
    }

    public class TabEventArgs : EventArgs
    {
        public Tab Tab { get; set; }

        public bool IsSelected { get; set; } = false;
    }

    public abstract class TabbedWindowModel : ViewModelBase
    {
        /// <summary>
        /// These events are raised after Tabs changes or the selection moves. TabRemoved also fires
        /// when CloseTab is given a tab that was not in the collection.
        /// </summary>
        public event EventHandler<TabEventArgs> TabAdded;
        public event EventHandler<TabEventArgs> TabRemoved;
        public event EventHandler<TabEventArgs> TabUpdatedWithNewView;
        public event EventHandler<TabEventArgs> TabSelected;

        public string Title { get; set; } = "RS Production";

        /// <summary>
        /// The type that AddNewDefaultTab resolves from the container; when it is null, a new
        /// default tab gets no view model.
        /// </summary>
        public Type DefaultNewTabType { get; set; } = typeof(NewTabViewModel);

        private ILog log;
        private readonly IViewModelService viewModelService;
        private readonly IDispatcherHelper dispatcher;
        private readonly ISecurityService securityService;
        private readonly IUnityContainer container;
        private readonly IMessenger messenger;
        private readonly IEnvironment environment;

        public TabbedWindowModel(IUnityContainer container, IMessenger messenger, IEnvironment environment, IViewModelService viewModelService, IDispatcherHelper dispatcher, ISecurityService securityService) : base(container)
        {
            this.container = container;
            this.log = container.Resolve<ILog>();
            this.viewModelService = viewModelService;
            this.Tabs = new ObservableCollection<Tab>();
            this.container = container;
            this.messenger = messenger;
            this.environment = environment;
            this.dispatcher = dispatcher;
            this.securityService = securityService;
        }

        /// <summary>
        /// False whenever the view is not a RadTabbedWindow.
        /// </summary>
        public bool IsActiveWindow
        {
            get { return (this.View as RadTabbedWindow) != null && (this.View as RadTabbedWindow).IsActiveWindow; }
        }

        public TabbedWindowManager TabbedWindowManager { get; set; }

        /// <summary>
        /// True only when a tab is selected and it has no open modal popups. With no selection, the
        /// comparison null == 0 yields false.
        /// </summary>
        public bool CanUseUI
        {
            get { return this.SelectedTab?.ModalWindows.Count == 0; }
        }

        /// <summary>
        /// The view model is disposed only if the tab was actually removed, but TabRemoved is
        /// raised either way. When the last tab goes, the window itself closes.
        /// </summary>
        public void CloseTab(Tab tab)
        {
            if (this.Tabs.Remove(tab))
            {
                tab.ViewModel?.Dispose();
            }

            this.TabRemoved?.Invoke(this, new TabEventArgs { Tab = tab });
            if (this.Tabs.Count == 0)
            {
                (this.View as RadTabbedWindow)?.Close();
            }
        }

        /// <summary>
        /// Null when the view is not a RadTabbedWindow, in which case Show and Hide do nothing.
        /// </summary>
        public RadTabbedWindow Window
        {
            get
            {
                if (this.View is RadTabbedWindow)
                {
                    return this.View as RadTabbedWindow;
                }

                return null;
            }
        }

        public void Show()
        {
            this.Window?.Show();
        }

        /// <summary>
        /// Collapses the window rather than closing it, so its tabs and view models stay alive.
        /// </summary>
        public void Hide()
        {
            if (this.Window != null)
            {
                this.Window.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// With colorIcon the path goes to Icon, otherwise to IconPath, and the other property is
        /// set to an empty string. Assigning ViewModel in the initializer also wires the popup
        /// service and the view.
        /// </summary>
        public Tab AddTab(string header, string iconpath, IViewModelBase vm, bool navigateToDirectly = false, bool colorIcon = false)
        {
            var tab = new Tab
            {
                Header = header,
                Icon = colorIcon ? iconpath : string.Empty,
                IconPath = colorIcon ? string.Empty : iconpath,
                ViewModel = vm
            };

            this.AddTab(tab, navigateToDirectly);
            return tab;
        }

        /// <summary>
        /// Requires the view to be a RadTabbedWindow; its ItemsSource is bound to Tabs on the first
        /// add and left alone after that. Selection happens before TabAdded fires, so handlers see
        /// the new selection when IsSelected is true.
        /// </summary>
        public void AddTab(Tab tab, bool navigateToDirectly = false)
        {
            this.Tabs.Add(tab);
            if (navigateToDirectly)
            {
                this.SelectedTab = tab;
            }

            if ((this.View as RadTabbedWindow).ItemsSource != this.Tabs)
            {
                (this.View as RadTabbedWindow).ItemsSource = this.Tabs;
            }

            this.TabAdded?.Invoke(this, new TabEventArgs { Tab = tab, IsSelected = navigateToDirectly });
        }


        /// <summary>
        /// Replaces the content of the selected tab in place, so a tab must be selected. The old
        /// view model is captured first because assigning ViewModel overwrites it, and it is
        /// disposed only after the tab shows the new one.
        /// </summary>
        public void UpdateSelectedTab(string header, string iconPath, IViewModelBase viewModel, PinnedTabSettings pinnedTabSettings)
        {
            var oldViewModel = SelectedTab.ViewModel;
            this.SelectedTab.Header = header;
            this.SelectedTab.ViewModel = viewModel;
            // This only re-enables the flag; whether toggling is really allowed still depends on
            // the PinnedSettings assigned below.
            this.SelectedTab.CanTogglePin = true;
            this.SelectedTab.IconPath = iconPath;
            this.SelectedTab.PinnedSettings = pinnedTabSettings;
            oldViewModel.Dispose();

            this.TabUpdatedWithNewView?.Invoke(this, new TabEventArgs { Tab = this.SelectedTab, IsSelected = true });

        }

        public ObservableCollection<Tab> Tabs { get; set; }

        private Tab selectedTab;


        public Tab SelectedTab
        {
            get
            {
                return this.selectedTab;
            }
            // On a change, the outgoing view model sleeps, the incoming tab's badge is cleared and
            // its view model is woken if asleep. TabSelected then fires, and CanUseUI is refreshed
            // because it reads the selected tab's popups.
            set
            {
                if (this.selectedTab != value)
                {
                    this.selectedTab?.ViewModel?.Sleep();

                    this.selectedTab = value;
                    if (this.selectedTab != null)
                    {
                        this.selectedTab.BadgeActive = false;
                        if (this.selectedTab.ViewModel != null && !this.selectedTab.ViewModel.IsAwake)
                        {
                            this.selectedTab.ViewModel.Wakeup();
                        }
                    }

                    this.TabSelected?.Invoke(this, new TabEventArgs { Tab = value, IsSelected = true });
                    NotifyPropertyChanged(nameof(this.CanUseUI));
                    this.NotifyPropertyChangedGUI(nameof(this.SelectedTab));
                }
            }
        }

        /// <summary>
        /// Disposes every tab's view model before the base cleanup; the tabs themselves stay in the
        /// collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var tab in Tabs)
            {
                tab.ViewModel?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns one JSON string per pinned, non-main tab that has settings, in tab order. Each
        /// tab's compact state is written into its settings object before serialising, so the
        /// object itself is changed as well.
        /// </summary>
        internal IEnumerable<string> GetTabSettings()
        {
            var ss = new List<string>();
            foreach (var tab in this.Tabs)
            {
                if (tab.IsPinned && tab.PinnedSettings != null && !tab.IsMainTab)
                {
                    tab.PinnedSettings.Compact = tab.IsCompact;
                    ss.Add(JsonConvert.SerializeObject(tab.PinnedSettings));
                }
            }

            return ss;
        }


        /// <summary>
        /// Moves the selection one tab right and wraps around: with 3 tabs and index 2 selected, 2
        /// + 1 &gt;= 3 picks index 0. An unfound selection gives IndexOf -1, so index 0 is chosen.
        /// With fewer than two tabs this does nothing; the move runs on the dispatcher.
        /// </summary>
        internal void GoToNextTab()
        {
            if (this.Tabs.Count > 1)
            {
                this.dispatcher.Invoke(() =>
                {
                    var tabIndex = this.Tabs.IndexOf(this.SelectedTab);
                    if (tabIndex + 1 >= this.Tabs.Count())
                    {
                        this.SelectedTab = this.Tabs[0];
                    }
                    else
                    {
                        this.SelectedTab = this.Tabs[tabIndex + 1];
                    }
                });
            }
        }

        /// <summary>
        /// Moves the selection one tab left and wraps around: with 3 tabs and index 0 selected, 0 -
        /// 1 &lt; 0 picks index 2. An unfound selection (-1) also lands on the last tab.
        /// </summary>
        internal void GoToPreviousTab()
        {
            if (this.Tabs.Count > 1)
            {
                this.dispatcher.Invoke(() =>
                {
                    var tabIndex = this.Tabs.IndexOf(this.SelectedTab);
                    if (tabIndex - 1 < 0)
                    {
                        tabIndex = this.Tabs.Count - 1;
                    }
                    else
                    {
                        tabIndex--;
                    }

                    this.SelectedTab = this.Tabs[tabIndex];
                });
            }

        }

        /// <summary>
        /// Walks from the last index down to just after the origin, so removing a tab never shifts
        /// the indices still to be visited. For example, 5 tabs with the origin at 1 visits 4, 3
        /// and 2. Tabs that cannot close are skipped and stay; an origin not in Tabs does nothing.
        /// </summary>
        public void CloseTabsToTheRight(Tab originTab)
        {
            var tabIndex = this.Tabs.IndexOf(originTab);
            if (tabIndex >= 0)
            {
                // The loop's starting count comes from this snapshot, taken before any removal.
                var dupeTabs = this.Tabs.ToList();
                for (int currentIndex = dupeTabs.Count - 1; currentIndex > tabIndex; currentIndex--)
                {
                    var currentTab = this.Tabs.ElementAt(currentIndex);
                    if (currentTab.CanClose)
                    {
                        this.CloseTab(currentTab);
                    }
                }
            }
        }

        /// <summary>
        /// Closes every closable, unpinned tab, including the origin itself if it qualifies.
        /// Iterating a copy lets CloseTab remove from Tabs during the loop. Nothing happens if the
        /// origin is not in Tabs.
        /// </summary>
        public void CloseAllUnpinnedTabs(Tab originTab)
        {
            if (this.Tabs.Contains(originTab))
            {
                var dupeTabs = this.Tabs.ToList();
                foreach (var tab in dupeTabs)
                {
                    if (tab.CanClose && !tab.IsPinned)
                    {
                        this.CloseTab(tab);
                    }
                }
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of ModernOperatorToolsViewModel does not
        /// count.
        /// </summary>
        public bool HasOperatorToolsTab()
        {
            return this.Tabs.Any(x => x.ViewModel?.GetType() == typeof(ModernOperatorToolsViewModel));
        }

        /// <summary>
        /// The new tab starts badged, but it is added with navigation, and selecting it clears the
        /// badge. If resolving the default type throws, the error is logged and the tab is still
        /// added, without a view model.
        /// </summary>
        public void AddNewDefaultTab()
        {
            var tab = new Tab { Header = "New Tab", BadgeActive = true };

            try
            {
                if (this.DefaultNewTabType != null)
                {
                    tab.CanTogglePin = false;
                    tab.IconPath = "/RSPResource;component/Images/essential/document-outline-badged-32.png";
                    tab.ViewModel = this.container.Resolve(this.DefaultNewTabType) as ViewModelBase;
                }
            }
            catch (Exception ex)
            {
                log.Error("Could not generate new default tab", ex, "TabbedWindowModel::GenerateNewDefaultTab");

            }

            this.AddTab(tab, true);

        }

        /// <summary>
        /// Selects the first tab whose view model is exactly ModernOperatorToolsViewModel, renames
        /// it to the given name and focuses the window. Returns false, changing nothing, when no
        /// such tab exists.
        /// </summary>
        internal bool ActivateOperatorToolsTab(string measurePointName = "OperatorTools")
        {
            var operatorToolsTab = this.Tabs.FirstOrDefault(x => x.ViewModel?.GetType() == typeof(ModernOperatorToolsViewModel));
            if (operatorToolsTab != null)
            {
                operatorToolsTab.Header = measurePointName;
                this.SelectedTab = operatorToolsTab;
                (this.View as RadTabbedWindow).Focus();
                return true;
            }

            return false;
        }

        /// <summary>
        /// One entry per tab in order, regardless of pin state, with null for tabs that have no
        /// settings.
        /// </summary>
        internal IEnumerable<PinnedTabSettings> GetPinnedTabSettings()
        {
            return this.Tabs.Select(x => x.PinnedSettings).ToList();
        }

        /// <summary>
        /// Sets the badge on the tab hosting vm but never shows it on the selected tab; for
        /// example, badge true on the selected tab stores false. Returns whether a tab was found.
        /// </summary>
        internal bool SetBadge(IViewModelBase vm, bool badge)
        {
            var tab = this.Tabs.FirstOrDefault(x => x.ViewModel == vm);
            if (tab != null)
            {
                tab.BadgeActive = badge && tab != this.SelectedTab; // only show badge if not active
                return true;
            }

            return false;
        }
    }
}
