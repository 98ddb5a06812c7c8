namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Practices.Unity;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Framework.UI.Services;
    using Framework.UI.ViewModel;
    using Framework.UI.Model;
    using Framework.Services;
    using Framework.Data.Model;

    /// <summary>
    /// The ViewModel for the Menu instances in the office tools view
    /// </summary>
    public class MenuViewModel : ViewModelBase
    {
        //Fields
        private Controllers.IWindowController windowController;
        private IEnvironment environment;
        private ISecurityService securityService;
        private dynamic previousMenu;
        private readonly IGuidedTourService guidedTourService;

        //Properties
        /// <summary>
        /// The command to switch the view of the <CurrentView>
        /// </summary>
        public ICommand SwitchViewCommand { get; set; }
        /// <summary>
        /// The current view
        /// </summary>
        public object CurrentView { get; set; }
        /// <summary>
        /// The ViewModel of the Current View
        /// </summary>
        public dynamic CurrentViewModel { get; set; }
        /// <summary>
        /// The selected menu
        /// </summary>
        public dynamic SelectedMenu { get; set; }

        /// <summary>
        /// The childmenus of the <MenuItem>
        /// </summary>
        public List<dynamic> ChildMenus
        {
            get
            {
                // Without a MenuItem an empty list is returned so bindings never get null.
                if (MenuItem == null)
                    return Enumerable.Empty<dynamic>().ToList();
                else
                    return ((RSReferenceCollectionBase)MenuItem.ChildMenus).Where(x => securityService.GetUserRights(x).CanRead).OrderBy(x => ((dynamic)x).SortingNumber).ToList<dynamic>();
            }
        }

        /// <summary>
        /// Create the MenuViewModel
        /// </summary>
        public MenuViewModel(IUnityContainer container, Controllers.IWindowController windowController, IEnvironment environment, ISecurityService securityService, IGuidedTourService guidedTourService) : base(container)
        {
            this.windowController = windowController;
            this.environment = environment;
            this.securityService = securityService;
            this.guidedTourService = guidedTourService;

            this.SwitchViewCommand = new RelayCommand<dynamic>(c =>
            {
                //Only menus with a page can be opened
                if (c != null && c.Page != null)
                {
                    SwitchView(c);
                }
            });

            base.ViewLoaded += ViewLoadedSettings;
        }

        /// <summary>
        /// The logic on model awakening
        /// </summary>
        protected override void WakingUp()
        {
            base.WakingUp();

            // Open a default page only on the first wake-up, so a later wake-up keeps the menu the
            // user chose.
            if (this.SelectedMenu == null)
            {
                // ChildMenus is already sorted and limited to menus the user can read, so this
                // takes the readable menu with the lowest SortingNumber.
                var menu = this.ChildMenus.OrderBy(x => x.SortingNumber).FirstOrDefault();

                if (menu != null && menu.Page != null)
                {
                    this.SwitchView(menu);
                }

            }

            // Re-read the child menus, since rights or the MenuItem may have changed while asleep.
            NotifyPropertyChangedGUI(() => ChildMenus);
        }


        private void ViewLoadedSettings(object sender, System.EventArgs e)
        {
            //This is used to start the module tours of the menu 
            this.guidedTourService.Start(Framework.UI.Services.GuidedTour.OfficeTools, false);

            // Unsubscribe so the tour only starts on the first load of the view, not on every
            // later load.
            base.ViewLoaded -= ViewLoadedSettings;
        }

        /// <summary>
        /// Switches the view of the MenuViewModel
        /// </summary>
        /// <param name="menuItem">The menu item of the view to open</param>
        public void SwitchView(dynamic menuItem)
        {
            if (menuItem != null && menuItem.Page != null)
            {
                //Notify module that the view is changing
                if (this.CurrentViewModel != null)
                    this.CurrentViewModel.Sleep();
                //The ViewModel of the page of the selected menu will be opened on the right
                var viewModel = windowController.LoadPageViewModel(null, menuItem.Page);
                //The MenuItem of the currentView ViewModel is set to the selected MenuItem
                viewModel.MenuItem = menuItem;
                //Current view is loading
                viewModel.Wakeup();
                this.CurrentView = viewModel.View;
                this.CurrentViewModel = viewModel;

                this.SelectedMenu = menuItem;
                NotifyPropertyChangedGUI(() => SelectedMenu);
                NotifyPropertyChangedGUI(() => CurrentView);
            }
        }

        /// <summary>
        /// The filterstring is given to the Current <ViewModel>
        /// </summary>
        public string FilterString
        {
            set
            {
                // Filters under three characters never open the search page; a null value throws
                // here.
                var filtervalid = value.Length >= 3;
                // True while the search page of this menu is the one on display; with the filter
                // length this picks one of three cases.
                var result = this.CurrentViewModel.MenuItem == this.MenuItem.SearchMenu;
                // Leaving the search page restores the menu remembered when the search started; if
                // none was remembered, SwitchView ignores the null and the search page stays open.
                if (!filtervalid && result)
                {
                    this.SwitchView(this.previousMenu);
                    return;
                }
                if (filtervalid && result)
                {
                    this.CurrentViewModel.FilterString = value;
                    return;
                }
                if (filtervalid && !result)
                {
                    // Remember the menu shown before the search so that a filter under three
                    // characters can return to it.
                    previousMenu = CurrentViewModel.MenuItem;
                    this.SwitchView(this.MenuItem.SearchMenu);
                    this.CurrentViewModel.FilterString = value;
                }
            }
        }
    }
}
