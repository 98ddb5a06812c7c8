/*
 * Pairs a proxy item with a list of setting objects as one category, taking its caption and
 * setting number from the proxy.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Model;
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings {
    public class SettingCategoryItem : PropertyChangedBase {

        public IRSProxyItem ProxyItem { get; }

        public string Caption {
            get {
                return this.ProxyItem.Caption;
            }
        }

        public override string ToString() {
            return this.ProxyItem.Caption;
        }

        public SettingCategoryItem(IRSProxyItem proxyItem, List<object> settingItems) {
            //检查
            if (proxyItem == null || settingItems == null) {
                // Both arguments are required; the exception does not name which one was null.
                throw new ArgumentNullException();
            }

            this.ProxyItem = proxyItem;
            this.SettingItems = settingItems;
        }

        public List<object> SettingItems { get; }

        public string SettingNumber {
            get {
                // Dynamic binding resolves SettingNumber at runtime, so a proxy without that
                // member fails only when this is read.
                return ((dynamic)ProxyItem).SettingNumber.ToString();
            }
        }
    }
}
