using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Data.Client.Model;
    using DataRepositoryShared;
    using Framework.Data.Model;
    using Framework.Infrastructure;
    using Framework.Services;
    using Framework.UI;
    using Framework.UI.Data;
    using Framework.UI.Model;
    using Framework.UI.Services;
    using Framework.UI.ViewModel;

    /// <summary>
    /// A view model representing the tab displayed when you open a new tab using Ctrl + T or Ctrl + N.
    /// </summary>
    public class NewTabViewModel : ViewModelBase
    {
        /// <summary>
        /// An environment for use within the whole the view.
        /// </summary>
        private readonly IEnvironment environment;

        private readonly ISecurityService securityService;

        private readonly IGuidedTourService guidedTour;

        private bool showAllPages;

        /// <summary>
        /// Gets the sections of menus displayed to the user when he/she doesn't search for anything.
        /// </summary>
        public ObservableCollection<MenuSection> Sections { get; private set; }
            = new ObservableCollection<MenuSection>();

        /// <summary>
        /// Gets the menus suggested to the user based on his/her recent history.
        /// </summary>
        public ObservableCollection<MenuSection> UserSuggestions { get; private set; }
            = new ObservableCollection<MenuSection>();

        /// <summary>
        /// Initializes a new instance of the NewTabViewModel class.
        /// </summary>
        /// <param name="localStore">The setting store for the view.</param>
        /// <param name="container">The view context.</param>
        /// <param name="securityService">The security service for the menus</param>
        /// <param name="messenger">The messenger for global messages.</param>
        /// <param name="guidedTour">The service provider for guided tours.</param>
        public NewTabViewModel(ILocalDataStore localStore, IUnityContainer container, ISecurityService securityService, IMessenger messenger, IGuidedTourService guidedTour)
            : base(container)
        {
            this.environment = container.Resolve<IEnvironment>();
            this.securityService = securityService;
            this.guidedTour = guidedTour;

            // Resolved by the registration name "RSSearch" with fetchDefaultSections forced to
            // false, because this view builds its own Sections in UpdateSections.
            this.SearchViewModel = container.Resolve<RSStartViewModel>("RSSearch", new ParameterOverride("fetchDefaultSections", false));
            this.FeaturedShortcutsViewModel = container.Resolve<FeaturedShortcutsViewModel>();
            this.ToggleShowAllPagesCommand = new RelayCommand(() => { this.ShowAllPages = !this.ShowAllPages; });

            this.ViewLoaded += this.NewTabViewModel_ViewLoaded;

            // Must run after FeaturedShortcutsViewModel is assigned, since UpdateSections reads it
            // to leave featured menus out of the suggestions.
            this.UpdateSections();
        }

        /// <summary>
        /// Starts the guided tour for the new tab screen.
        /// </summary>
        /// <param name="sender">no value</param>
        /// <param name="e">no value</param>
        private void NewTabViewModel_ViewLoaded(object sender, EventArgs e)
        {
            // start the guided tour for the new tab screen
            this.guidedTour.Start(GuidedTour.NewTab, false);

            // Unsubscribing after the first load means the tour is started only once per view
            // model, even if the view is loaded again.
            this.ViewLoaded -= this.NewTabViewModel_ViewLoaded;
        }

        /// <summary>
        /// Updates the menu sections based on most recent user actions.
        /// </summary>
        public void UpdateSections()
        {
            // favorites, i.e. featured
            var excluded = this.FeaturedShortcutsViewModel.FeaturedObjects();

            // recent history
            var history = (this.environment.CurrentUser.History as System.Collections.Generic.IEnumerable<dynamic>)
                .Where(x => x.Menu != null
                            && !excluded.Contains(x.Menu)
                            && x.TimeStamp > RSDateTime.Now.AddDays(-14))
                .OrderByDescending(x => x.TimeStamp);

            // most recently used items
            var top =
                history.Select(x => x.Menu)
                .Distinct()
                .Take(3);

            // most used menus, sorted by descending frequency
            var topFreq = history.Select(x => x.Menu)
                    .GroupBy(x => x)
                    .OrderByDescending(x => x.Count())
                    .Select(x => x.Key)
                    .Except(top)
                    .Take(3);

            // top and topFreq are lazy queries over history, so the history filter runs again each
            // time they are enumerated. Together they give at most six suggestions: up to three
            // most recent distinct menus, then up to three of the most frequent ones not already
            // among those three. Example, newest first A, B, A, C, D, D, D: top is A, B, C; the
            // counts are D 3, A 2, B 1, C 1; after removing top, topFreq is D.
            foreach (var x in top)
            {
                this.AddUserSuggestion(x.Caption, IconHelper.GetRelevantIconPath(x, IconHelper.Size.Small), null, x.Color, x);
            }

            // OrderByDescending is a stable sort, so menus with equal counts keep their order in
            // history, which puts the more recently used one first.
            foreach (var x in topFreq)
            {
                this.AddUserSuggestion(x.Caption, IconHelper.GetRelevantIconPath(x, IconHelper.Size.Small), null, x.Color, x);
            }

            // all root groups
            foreach (IRSProxyItem child in this.environment.Model.GetItems(RSEntityTypes.RSMenuItem, true).Cast<dynamic>()
                .Where(i => i.IsHeadMenu && this.securityService.GetUserRights(i).CanRead)
                .OrderBy(i => i.SortingNumber)
                .Cast<IRSProxyItem>())
            {
                // Only head menus the user can read are shown, ordered by SortingNumber. The child
                // menus inside each section are ordered by caption.
                this.AddMenuSection(
                    child.Caption, 
                    IconHelper.GetRelevantIconPath(child, IconHelper.Size.Medium),
                    ((dynamic)child).Color,
                    (((dynamic)child).ChildMenus as System.Collections.Generic.IEnumerable<dynamic>).OrderBy(x => x.Caption));
            }
        }

        /// <summary>
        /// Appends one section to Sections. The menus are copied into the section in the order
        /// given, so callers must sort them first.
        /// </summary>
        public void AddMenuSection(string name, string iconPath, object color, System.Collections.Generic.IEnumerable<object> menus)
        {
            var group = new MenuSection()
            {
                IconPath = iconPath,
                Name = name
            };

            group.Menus.AddRange(menus);
            group.Color = color;

            this.Sections.Add(group);
        }

        /// <summary>
        /// Appends one suggestion. menus may be null, which leaves the section with no sub-menus.
        /// UpdateSections always passes null and sets parentProxy to the suggested menu, which
        /// becomes the section's Destination.
        /// </summary>
        public void AddUserSuggestion(string name, string iconPath, System.Collections.Generic.IEnumerable<object> menus, object color, object parentProxy)
        {
            var menuSection = new MenuSection
            {
                IconPath = iconPath,
                Color = color,
                Name = name,
            };

            if (menus != null)
            {
                menuSection.Menus.AddRange(menus);
            }

            menuSection.Destination = parentProxy;
            this.UserSuggestions.Add(menuSection);
        }

        /// <summary>
        /// Gets or sets the view model that handles the searching part of new tab.
        /// </summary>
        public RSStartViewModel SearchViewModel { get; set; }

        /// <summary>
        /// Gets or sets the command that toggles the value of ShowAllPages.
        /// </summary>
        public RelayCommand ToggleShowAllPagesCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all accessible pages should be shown in search. Setting value notifies a property change.
        /// </summary>
        public bool ShowAllPages
        {
            get
            {
                return this.showAllPages;
            }

            set
            {
                // Change notification is raised only when the value actually changes, so toggling
                // through the command always notifies, but setting the same value does not.
                if (this.showAllPages != value)
                {
                    this.showAllPages = value;
                    this.NotifyPropertyChangedGUI();
                }
            }
        }

        /// <summary>
        /// Gets or sets the FeaturedShortcutsViewModel.
        /// </summary>
        public FeaturedShortcutsViewModel FeaturedShortcutsViewModel { get; set; }
    }
}
