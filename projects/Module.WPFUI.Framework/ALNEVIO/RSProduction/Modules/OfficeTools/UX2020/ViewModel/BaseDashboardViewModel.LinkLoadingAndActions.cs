// The parts of the dashboard base that its constructor's commands and load handler call: loading
// the menu items into preview links, visiting, editing and favouring a link, and cycling the
// shortcut rows.
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public abstract partial class BaseDashboardViewModel : ViewModelBase
    {
        /// <summary>
        /// Clears and rebuilds both lookups, keyed by menu ID, on every view load, so a menu ID
        /// returned twice keeps only its last link. Links are editable only when the current user
        /// has admin rights, and loaded is set only after both lookups are filled.
        /// </summary>
        private void ViewLoadedDashboard(object sender, EventArgs e)
        {
            AllMenuItems.Clear();
            AllPreviewLinks.Clear();
            foreach (var item in GetMenuItems())
            {
                dynamic menu = item;
                AllMenuItems[item.ID] = item;
                var link = new DashboardPreviewLink
                {
                    Menu = item.ID,
                    Name = item.ToString(),
                    IsEditable = environment.CurrentUserHasAdminRights
                };
                // Tags are copied only when the menu item has a Tags property that is not null.
                // Every tag must cast to IRSProxyItem, or AddRange throws.
                if (TypeHelperExists(menu, "Tags") && menu.Tags != null)
                {
                    link.Tags.AddRange(((IEnumerable<object>)menu.Tags).Cast<IRSProxyItem>());
                }
                AllPreviewLinks[item.ID] = link;
            }
            loaded = true;
            UpdateFilteredLinks();
        }

        private static bool TypeHelperExists(object item, string property)
        {
            return ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExist(item, property);
        }

        /// <summary>
        /// Opens the menu of the link and stamps the link's last visit.
        /// </summary>
        private void UpdateLastVisited(Guid menu)
        {
            // A menu with no preview link opens nothing and stamps nothing.
            if (!AllPreviewLinks.ContainsKey(menu))
            {
                return;
            }
            AllPreviewLinks[menu].LastVisited = RSDateTime.Now.ToString();
            // Opens the menu's Page in a new tab titled with the menu's text. Both lookups share
            // keys because the load handler fills them together.
            windowController.ShowViewPopup(windowController.LoadPageViewModel(null, ((dynamic)AllMenuItems[menu]).Page), false, AllMenuItems[menu].ToString(), openInNewTab: true);
            UpdateFilteredLinks();
        }

        private void CycleScrollBarCategory()
        {
            if (ScrollBarCategories.Count == 0)
            {
                return;
            }
            // Wraps round: with three categories the index runs 0, 1, 2, 0. The empty check above
            // keeps the modulo from dividing by zero.
            scrollBarIndex = (scrollBarIndex + 1) % ScrollBarCategories.Count;
            ScrollBarCategory = ScrollBarCategories[scrollBarIndex];
            NotifyPropertyChanged(nameof(ScrollBarCategory));
        }

        private void EditItem(Guid menu)
        {
            if (AllMenuItems.ContainsKey(menu))
            {
                windowController.ShowEditViewPopup(AllMenuItems[menu]);
            }
        }

        private void FavoriteItem(Guid menu)
        {
            if (AllPreviewLinks.ContainsKey(menu))
            {
                // Toggles the flag, so a second call undoes the first.
                AllPreviewLinks[menu].IsFavorite = !AllPreviewLinks[menu].IsFavorite;
                UpdateFilteredLinks();
            }
        }
    }
}
