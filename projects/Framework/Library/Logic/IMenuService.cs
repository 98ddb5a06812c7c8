/*
 * Declares menu lookups that each return a list of IRSProxyItem, taking plain object arguments for
 * the menu item and the user.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;

namespace Library.Logic
{
    public interface IMenuService
    {
        List<IRSProxyItem> GetAllChildMenusFlattened(object menuItem);

        /// <summary>
        /// includeRecent defaults to false when a caller omits it.
        /// </summary>
        List<IRSProxyItem> GetFrequentlyVisited(object user, int count, bool includeRecent = false);

        List<IRSProxyItem> GetMainMenuItems();

        List<IRSProxyItem> GetMainMenuItemsFlattened();

        List<IRSProxyItem> GetMostRecentlyVisited(object user, int count);
    }
}
