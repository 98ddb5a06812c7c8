/*
 * Wraps a settings proxy item for display, exposing its caption and a dotted setting number. For
 * items that are not links, the constructor loads a page view model through the window controller
 * and wakes it at once, and Sleep later sends the matching sleep call to it.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;
using Library.DataProxy;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings
{
    public class PageSettingItem : PropertyChangedBase
    {
        private dynamic viewModel;

        public IRSProxyItem ProxyItem
        {
            get;
            set;
        }

        public bool IsLink => ((dynamic)ProxyItem).IsLink;

        /// <summary>
        /// Joins the category number and the item's own number, so category 2 and item 5 give
        /// "2.5".
        /// </summary>
        public string SettingNumber => ((dynamic)ProxyItem).SettingCategory.SettingNumber + "." + ((dynamic)ProxyItem).SettingNumber;

        public PageSettingItem(dynamic proxyItem, IWindowController windowController)
        {
            if (proxyItem == null)
            {
                throw new ArgumentNullException();
            }

            ProxyItem = proxyItem;

            // Link items never get a view model, which is why View returns null for them.
            if (!IsLink)
            {
                // The page comes from the item's menu, or null when the item has no menu.
                viewModel = windowController.LoadPageViewModel(null, proxyItem.Menu?.Page);
                viewModel.Wakeup();
            }
        }

        public IView View => IsLink ? null : viewModel.View;

        public string Caption => ProxyItem.Caption;

        public override string ToString()
        {
            return ProxyItem.Caption;
        }

        public void Sleep()
        {
            viewModel.Sleep();
        }
    }
}
