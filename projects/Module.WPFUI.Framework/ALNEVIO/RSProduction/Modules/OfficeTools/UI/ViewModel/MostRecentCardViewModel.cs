/*
 * Builds a dashboard card that lists the current user's most recently visited menu destinations,
 * asking the menu service for three of them. A container-resolved template creates configured
 * instances through GetInstance, which sets the scope and then calls Initialize to set visibility,
 * timestamp, priority and foreground. UpdateInstance maps each dynamic result into a MenuSection
 * and swaps the Pages list only when a new name appears, raising a change notification for the
 * bound view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Microsoft.Practices.Unity;
using Library.Logic;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.View;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MostRecentCardViewModel : BaseCardViewModel
    {
        private readonly IOfficeToolsModule module;
        private readonly IMenuService menuService;

        /// <summary>
        /// UpdateInstance replaces this list as a whole rather than editing it, so views bound to
        /// Pages receive a new list along with the change notification.
        /// </summary>
        private List<MenuSection> pages = new List<MenuSection>();

        public MostRecentCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log, IMenuService menuService) : base(container, environment, dispatcher, log)
        {
            module = container.Resolve<IOfficeToolsModule>();

            this.menuService = menuService;
        }

        /// <summary>
        /// The start and end arguments are ignored. A fresh instance is resolved from the container
        /// instead of reusing this one, and its Scope is set before Initialize runs.
        /// </summary>
        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            MostRecentCardViewModel viewModel = container.Resolve<MostRecentCardViewModel>();

            viewModel.Scope = scope;
            viewModel.Initialize();

            return viewModel;
        }

        public string Icon
        {
            get
            {
                // Without a scope, no icon lookup is attempted and the empty string is returned.
                if (Scope != null)
                    return IconHelper.GetRelevantIconPath(Scope, IconHelper.Size.Small);

                return String.Empty;
            }
        }

        public string NiceTypeName
        {
            get
            {
                return environment.GetLanguageString("NICE_TYPE_NAME_PAGES", true);
            }
        }

        public string IconPath
        {
            get
            {
                return "/RSPResource;component/Images/core/repeat-32.png";
            }
        }

        public string Description
        {
            get
            {
                return environment.GetLanguageString("CARD_RECENTLY_VISITED_DESCRIPTION", true);
            }
        }

        public override List<object> GetScopes()
        {
            // Returns exactly one scope, the localized card caption.
            return new List<object>() { environment.GetLanguageString("CARD_RECENTLY_VISITED", true) };
        }

        public List<MenuSection> Pages
        {
            get
            {
                return pages;
            }
        }

        private List<MenuSection> GetMostRecentPages()
        {
            List<MenuSection> results = new List<MenuSection>();

            // Each item is dynamic, so Color and Caption are resolved by name at runtime, and an
            // item lacking them fails only when it is mapped.
            dynamic items = menuService.GetMostRecentlyVisited(environment.CurrentUser, 3);

            foreach (dynamic item in items)
            {
                // The raw item is kept as Destination alongside its display fields.
                MenuSection recent = new MenuSection
                {
                    IconPath = IconHelper.GetRelevantIconPath(item),
                    Color = item.Color,
                    Name = item.Caption,
                    Destination = item
                };

                results.Add(recent);
            }

            return results;
        }

        public override bool DisabledBySanityCheck()
        {
            return false;
        }

        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
            List<MenuSection> recentPages = GetMostRecentPages();

            // The list is replaced when any fetched name is missing from the current one. For
            // example, current {A,B,C} and fetched {D,A,B} finds D missing and swaps in the new
            // list. After the swap every later name matches, so the notification fires at most
            // once per call. A fetch that only drops or reorders names, or is empty, leaves Pages
            // unchanged.
            foreach (MenuSection page in recentPages)
            {
                if (!pages.Any(x => x.Name == page.Name))
                {
                    pages = recentPages;

                    NotifyPropertyChanged("Pages");
                }
            }
        }

        public bool CheckHidden()
        {
            // The contents of this card are always visible, so we just check whether the card has been pinned
            return !IsPinned;
        }

        public override void ResolveView()
        {
            View = container.Resolve<MostRecentCardView>();
        }

        public override void Initialize()
        {
            // Hidden depends only on the pinned state, so an unpinned card starts hidden.
            Hidden = CheckHidden();
            Timestamp = DateTime.Now;
            Priority = 60;
            // The foreground is the contrast color computed for black.
            Foreground = ColorContrastConverter.GetContrastColor(Colors.Black);
        }
    }
}
