/*
 * Rebuilds the top-level menu collection when a menu-change message arrives, keeping head menu
 * items the current user may read, sorted by sorting number. When the items expose a ModernUI
 * flag, items with that flag set are dropped except one fixed item. A separate Loaded handler runs
 * the pending lap-time callback once per element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.UIHelpers;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class OfficeToolsMainViewModel:ViewModelBase
    {
        private void StampLaptime(object sender, RoutedEventArgs e)
        {
            currentLaptimeMessage.callBack();

            // Unsubscribing makes the callback fire only on the first Loaded event of the element;
            // a null sender allows direct calls.
            if (sender != null)
            {
                (sender as FrameworkElement).Loaded -= StampLaptime;
            }

        }

        private void BuildMenuAction(MenuChangedMessage msg)
        {
            log.Information("OfficeTools:BuildMenu()", "BuildMenuAction");

            // The query is deferred and enumerated again by FirstOrDefault and by SyncChanges;
            // dynamic resolves IsHeadMenu and SortingNumber at runtime.
            IEnumerable<IRSProxyItem> su = environment.Model.GetItems(RSEntityTypes.RSMenuItem, true).Cast<dynamic>()
                .Where(i => i.IsHeadMenu &&
                            securityService.GetUserRights(i).CanRead)
                .OrderBy(i => i.SortingNumber).Cast<IRSProxyItem>();

            // Only the first item's type is checked, so the ModernUI filter applies to every item
            // or none.
            if (TypeHelper.PropertyExist(su.FirstOrDefault(), "ModernUI"))
            {
                su = su.Cast<dynamic>()
                    .Where(i => !i.ModernUI ||
                                i.ID == new Guid("8a40836b-57f0-4f69-b070-8f4346b9a74a"))
                    .OrderBy(i => i.SortingNumber).Cast<IRSProxyItem>();
            }

            MenuItems.SyncChanges(su);

        }


    }
}
