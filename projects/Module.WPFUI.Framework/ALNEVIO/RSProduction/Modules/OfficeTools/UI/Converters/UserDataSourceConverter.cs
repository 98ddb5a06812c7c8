/*
 * Builds the sorted list of UserResourceLevel rows that a binding shows. By default the rows come
 * from every RSOperator whose SuperVisor flag is false. When the bound value is a
 * KompetensSkiftLag proxy item, the rows come from that item's Koppladeanvändare instead. Each
 * user's team-leader and Skyddsombud data become numeric levels, and conversion back leaves the
 * source unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class UserDataSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            dynamic items = Environment.Current.Model.GetItems(RSEntityTypes.RSOperator, true).Where(i => !((dynamic)i).SuperVisor).Distinct().ToList();
            // The operator query above has already run by this point, even when a shift's linked
            // users replace its result.
            if (value != null && value is IRSProxyItem && (value as IRSProxyItem).EntityTypeID == RSEntityTypes.KompetensSkiftLag)
            {
                items = ((dynamic)value).Koppladeanvändare;
            }


            List<UserResourceLevel> userList = new List<UserResourceLevel>();
            foreach (var item in items)
            {
                userList.Add(new UserResourceLevel()
                {
                    ResourceLevel = 0,
                    Username = (string)item.Name,
                    EmployeeType = (string)item.Anställningstyp.Benämning,
                    TeamLeader = item.Teamleaders.Count > 0 ? 4 : (item.Viceteamleaders.Count > 0 ? 2 : 0),
                    Safety = item.Skyddsombud ? 4 : 0
                });
            }

            return userList.OrderBy(u => u.Username);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
