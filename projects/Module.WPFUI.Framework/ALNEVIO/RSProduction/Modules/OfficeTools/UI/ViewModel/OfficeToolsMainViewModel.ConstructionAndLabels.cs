// The classic office tools main view model's constructor with the services it works with, the
// state behind its menu, views and labels, and the page label.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using Module.WPFUI.Framework.Services;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel : ViewModelBase
    {
        private readonly IUnityContainer container;
        private readonly IEnvironment environment;
        private readonly IMessenger messenger;
        private readonly ILog log;
        private readonly IDispatcherHelper dispatcherHelper;
        private readonly ISecurityService securityService;
        private readonly IViewModelService viewModelService;
        private readonly IEventDispatcher eventDispatcher;
        private readonly IWindowController windowController;

        /// <summary>Windows opened by OpenExternalPage, with the view model each shows.</summary>
        private readonly Dictionary<Window, IViewModelBase> externalWindows = new Dictionary<Window, IViewModelBase>();

        /// <summary>View model types that OpenExternalPage opens in a popup instead of a window.</summary>
        private readonly List<Type> notAllowedVMsInFloatingWindow = new List<Type>();

        private IViewModelBase currentModel;
        private RSStartViewModel rSStartViewModel;
        private ClientStatusViewModel clientStatusVM;
        private BannerViewModel bannerViewModel;
        private MessageIndicatorViewModel messageIndicator;
        private ALNEVIO.RSProduction.Framework.UI.UIHelpers.LaptimeNavigateMessage currentLaptimeMessage;
        private dynamic selectedMainMenuItem;
        private UserControl selectedView;
        private string statusMessage;
        private string menuLabel;
        private string contentLabel;

        public OfficeToolsMainViewModel(IUnityContainer container, IEnvironment environment, IMessenger messenger, ISecurityService securityService,
                                        IViewModelService viewModelService, IEventDispatcher eventDispatcher, IWindowController windowController)
            : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.messenger = messenger;
            this.securityService = securityService;
            this.viewModelService = viewModelService;
            this.eventDispatcher = eventDispatcher;
            this.windowController = windowController;
            log = container.Resolve<ILog>();
            dispatcherHelper = DispatcherHelper;
            MenuItems = new ObservableCollection<IRSProxyItem>();

            // Busy until the framework reports it has started (FrameworkInitializedAction).
            IsBusy = true;
            ViewLoaded += OfficeToolsMainViewModel_ViewLoaded;
            Initialize();
        }

        /// <summary>The head menu chosen in the main menu; its child menus are listed beside it.</summary>
        public dynamic SelectedMainMenuItem
        {
            get { return selectedMainMenuItem; }
            set
            {
                selectedMainMenuItem = value;
                NotifyPropertyChanged(nameof(SelectedMainMenuItem));
                NotifyPropertyChanged(nameof(ChildMenuItems));
            }
        }

        public bool IsNeon { get; set; }

        public ICommand SwitchToModernUICommand { get; set; }

        public object ClientStatusView => clientStatusVM?.View;

        public object MessageStatus => MessageIndicator;

        public string StatusMessage
        {
            get { return statusMessage; }
            set { statusMessage = value; NotifyPropertyChanged(nameof(StatusMessage)); }
        }

        /// <summary>The caption of the open menu.</summary>
        public string MenuLabel
        {
            get { return menuLabel; }
            set { menuLabel = value; NotifyPropertyChanged(nameof(MenuLabel)); }
        }

        /// <summary>The caption of the open page.</summary>
        public string ContentLabel
        {
            get { return contentLabel; }
            set { contentLabel = value; NotifyPropertyChanged(nameof(ContentLabel)); }
        }

        /// <summary>
        /// Shows the caption of the page that opens; a menu given with it becomes the menu label.
        /// </summary>
        private void SetMainPageLabel(string caption, object menu = null)
        {
            if (menu != null)
            {
                MenuLabel = menu.ToString();
            }
            ContentLabel = caption;
        }
    }
}
