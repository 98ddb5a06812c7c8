/*
 * Turns a bound collection of levels into a per-user list for display, one way only. It starts
 * from every non-supervisor operator in the current model at level 0, then overwrites each user's
 * level from the bound data. The result is sorted by username, and any failure yields null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class ResourceLevelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            //List of users
            var users = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Model.GetItems(RSEntityTypes.RSOperator, true).Where(i => !((dynamic)i).SuperVisor).Distinct().ToList();

            dynamic resourceValue = value;
            List<UserResourceLevel> targetA = new List<UserResourceLevel>();

            //Add users to level object
            foreach (dynamic item in users)
            {
                // Every operator starts at level 0, so users with no entry in the bound data still
                // appear, showing level 0.
                targetA.Add(new UserResourceLevel { ResourceLevel = 0, Username = item.Name });
            }

            try
            {
                ILookup<string, UserResourceLevel> lookup;

                //Create lookup based on username
                lookup = targetA.ToLookup(u => u.Username);

                // Each item's Nivå is applied to every non-supervisor Användare in its
                // Resurskompetenser; if a user appears under several items, the last one processed
                // wins.
                foreach (dynamic item in (System.Collections.IEnumerable)resourceValue)
                {
                    int level = item.Nivå;
                    foreach (dynamic resource in (System.Collections.IEnumerable)item.Resurskompetenser)
                    {
                        if (resource.Användare != null && !resource.Användare.SuperVisor)
                        {
                            string key = resource.Användare.Name;
                            // A name that is not in the operator list makes First throw, and the
                            // catch then returns null for the whole conversion.
                            lookup[key].First().ResourceLevel = level;
                        }
                    }
                }
                return targetA.OrderBy(u => u.Username);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Edits in the target are never written back.
            return DependencyProperty.UnsetValue;
        }
    }
}
