/*
 * Builds menu lists for the current user: visible head menus, a flattened list of those menus and
 * all their descendants, and recent and frequent shortcuts taken from the user's visit history.
 * The flattened list, plus the settings and message hub items, serves as an exclusion set, so
 * history entries for menus already reachable from the main navigation are dropped. Both history
 * lists only consider visits from the last 14 days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace Library.Logic
{
    public class MenuService : IMenuService
    {
        private readonly IDataModel model;
        private readonly ISecurityService securityService;
        private readonly IProductFeatureHandler productFeatureHandler;

        public MenuService(IDataModel model, ISecurityService securityService, IProductFeatureHandler productFeatureHandler)
        {
            this.model = model;
            this.securityService = securityService;
            this.productFeatureHandler = productFeatureHandler;
        }

        public List<IRSProxyItem> GetMainMenuItems()
        {
            // The customization menu is shown only when it has at least one child. Every item also
            // needs read rights, and the result is ordered by SortingNumber.
            return (from i in model.GetItems(RSEntityTypes.RSMenuItem, true).Cast<dynamic>()
                where i.IsHeadMenu
                    && i.ModernUI
                    && (i.ID != RSInstances.CustomizationMenu || i.ChildMenus.Count > 0)
                    && securityService.GetUserRights(i).CanRead
                orderby i.SortingNumber
                select i).Cast<IRSProxyItem>().ToList();
        }

        public List<IRSProxyItem> GetMainMenuItemsFlattened()
        {
            var menuItems = GetMainMenuItems();

            List<IRSProxyItem> list = new List<IRSProxyItem>();

            // A menu reachable from two head menus appears twice in the result; callers only use
            // it with Contains, so that does no harm.
            foreach (dynamic menuItem in menuItems)
            {
                list.AddRange(GetAllChildMenusFlattened(menuItem));
            }

            return list;

        }

        /// <summary>
        /// The item comes first. Each level's children are appended together before recursing, so A
        /// with children B and C, where B has child D, yields A, B, C, D.
        /// </summary>
        public List<IRSProxyItem> GetAllChildMenusFlattened(dynamic menuItem)
        {
            var list = new List<IRSProxyItem>();

            list.Add(menuItem);

            GetAllChildMenusFlattened(menuItem, list);

            return list;

        }

        private List<IRSProxyItem> GetAllChildMenusFlattened(dynamic menuItem, List<IRSProxyItem> list)
        {
            list.AddRange(menuItem.ChildMenus);

            foreach (var i in menuItem.ChildMenus)
            {
                GetAllChildMenusFlattened(i, list);
            }

            return list;

        }

        public List<IRSProxyItem> GetMostRecentlyVisited(dynamic user, int count)
        {
            var mainMenuItems = GetMainMenuItemsFlattened();

            mainMenuItems.Add(model.GetItem(RSInstances.RSSettingsMenuItem));
            mainMenuItems.Add(model.GetItem(RSInstances.MessageHubMenu));

            // Distinct runs after the newest-first ordering and keeps each menu's first
            // occurrence, so menus are ranked by their latest visit.
            return (from x in (user.History as IEnumerable<dynamic>)
                    where x.Menu != null
                        && !x.Menu.OperatorToolsEnabled
                        && productFeatureHandler.IsValid(x.Menu)
                        && mainMenuItems.Contains(x.Menu) == false
                        && x.TimeStamp > RSDateTime.Now.AddDays(-14)
                    orderby x.TimeStamp descending
                    select x.Menu).Distinct().Take(count).Cast<IRSProxyItem>().ToList();
        }

        public List<IRSProxyItem> GetFrequentlyVisited(dynamic user, int count, bool includeRecent = false)
        {
            var mainMenuItems = GetMainMenuItemsFlattened();

            mainMenuItems.Add(model.GetItem(RSInstances.RSSettingsMenuItem));
            mainMenuItems.Add(model.GetItem(RSInstances.MessageHubMenu));

            var visited = (from x in (user.History as IEnumerable<dynamic>)
                           where x.Menu != null
                               && !x.Menu.OperatorToolsEnabled
                               && productFeatureHandler.IsValid(x.Menu)
                               && mainMenuItems.Contains(x.Menu) == false
                               && x.TimeStamp > RSDateTime.Now.AddDays(-14)
                           orderby x.TimeStamp descending
                           select x);

            var recentlyVisited = new List<IRSProxyItem>();

            // By default, menus that the recent list would return for the same count are removed,
            // so the two lists do not overlap.
            if (!includeRecent)
            {
                recentlyVisited = GetMostRecentlyVisited(user, count);
            }

            // Groups appear in order of each menu's latest visit, and the stable sort keeps that
            // order for ties. For example, Y with 5 visits ranks before X with 3.
            return visited.GroupBy(x => x.Menu).OrderByDescending(x => x.Count()).Select(x => x.Key).Except(recentlyVisited).Take(count)
                    .Cast<IRSProxyItem>().ToList();
        }
    }
}
