/*
 * Filters a bound collection down to the items the current user may read, as reported by the
 * security service, and returns them as a new list. The list is ordered by SortingNumber and then
 * by string form. A null value gives an empty list, and ConvertBack returns
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.Services;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class UserRightsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ISecurityService securityService = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.SecurityService;
            dynamic items = value;
            List<IRSProxyItem> results = new List<IRSProxyItem>();
            if (items != null)
            {
                // The value is cast to IEnumerable, so a non-null value that cannot be enumerated
                // throws here.
                foreach (dynamic item in (System.Collections.IEnumerable)items)
                {
                    if (securityService.GetUserRights(item).CanRead)
                    {
                        results.Add(item);
                    }
                }
            }
            // Example: items (2,"B"), (1,"Z"), (2,"A") come out as Z, A, B, because equal
            // SortingNumbers fall back to ToString order.
            return results.OrderBy(x => (x as dynamic).SortingNumber).ThenBy(x => x.ToString()).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
