/*
 * A card listing the current user's frequently visited menu pages, built as MenuSection entries
 * from IMenuService. Its only scope is a single localized string, so GetNewCards in CardService
 * creates at most one instance of it; GetInstance resolves that instance from the container and
 * initializes it. Initialize hides the card unless it is pinned and sets Priority 60, which clears
 * the threshold of 50 that CardService uses at startup. UpdateInstance then refreshes the page
 * list on each update tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Library.Logic;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MostFrequentCardViewModel : BaseCardViewModel
    {
        private readonly IMenuService menuService;

        private List<MenuSection> pages = new List<MenuSection>();

        public MostFrequentCardViewModel(IUnityContainer container,
                                         IEnvironment environment,
                                         IDispatcherHelper dispatcher,
                                         ILog log,
                                         IMenuService menuService)
            : base(container,
                   environment,
                   dispatcher,
                   log)
        {
            this.menuService = menuService;
        }

        /// <summary>
        /// Ignores start and end; the new card is resolved from the container, given the scope and
        /// initialized before it is returned.
        /// </summary>
        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            var newCard = container.Resolve<MostFrequentCardViewModel>();
            newCard.Scope = scope;

              newCard.Initialize();

            return newCard;
        }

        public string Icon
        {
            // Empty while no scope is set; otherwise the small icon IconHelper picks for the
            // scope.
            get { return Scope == null ? string.Empty : IconHelper.GetRelevantIconPath(Scope, IconHelper.Size.Small); }
        }

        public string NiceTypeName => environment.GetLanguageString("NICE_TYPE_NAME_PAGES");

        public string IconPath => @"/RSPResource;component/Images/core/repeat-32.png";

        public string Description
        {
            get { return (environment.GetLanguageString("CARD_FREQUENTLY_VISITED_DESCRIPTION")); }
        }

        /// <summary>
        /// One scope, the localized card title; CardService keeps one card per type and equal
        /// scope, so this type yields a single card per language string.
        /// </summary>
        public override List<object> GetScopes()
        {   
            var scopes = new List<object>();

            scopes.Add(environment.GetLanguageString("CARD_FREQUENTLY_VISITED"));

            return scopes;
        }

        public List<MenuSection> Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// Calls GetFrequentlyVisited with 3 for the current user and maps each page to a
        /// MenuSection that keeps the page itself as Destination.
        /// </summary>
        private List<MenuSection> GetMostFrequentPages()
        {
            var pages = new List<MenuSection>();

            var currentPages =
                menuService.GetFrequentlyVisited(environment.CurrentUser, 3);
            foreach (var page in currentPages)
            {
                var newPage = new MenuSection
                              {
                                  IconPath = IconHelper.GetRelevantIconPath(page),
                                  Color = page.Color,
                                  Name = page.Caption,
                                  Destination = page
                              };

                pages.Add(newPage);
            }

          
            return pages;
        }

        public override bool DisabledBySanityCheck()
        {
            return false;
        }

        /// <summary>
        /// Replaces the list only when a fetched page has a Name not in the current list, and
        /// notifies Pages once, because after the swap every later name is found. Example: current
        /// A,B,C and fetched A,B,D swaps in the new list, while fetched A,B alone keeps A,B,C.
        /// Start and end are not used.
        /// </summary>
        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
            var newPages = GetMostFrequentPages();

            foreach (var page in newPages)
            {
                if (!pages.Any(x => x.Name == page.Name))
                {
                    pages = newPages;
                    NotifyPropertyChanged("Pages");
                }
            }
            
        }

        public bool CheckHidden()
        {
            return !IsPinned;
        }

        public override void ResolveView()
        {
            View = container.Resolve<MostFrequentCardView>();//resolve here instead of injecting to allow for lazy loading

        }

        /// <summary>
        /// The card stays hidden unless pinned. Priority 60 is at or above the startup threshold of
        /// 50 in CardService, so this card can be created during Initialize. Foreground is the
        /// contrast color for black.
        /// </summary>
        public override void Initialize()
        {
            Hidden = CheckHidden();
            Timestamp = DateTime.Now;
            Priority = 60;
            Foreground = ColorContrastConverter.GetContrastColor(Colors.Black);
        }
    }
}
