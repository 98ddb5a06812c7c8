/*
 * Builds one resource-level row per RS user from a collection of level entries, for binding. The
 * converter reads users from the static CompetenceMatrixViewModel.RSUsers, so that list must be
 * filled before binding runs. Each user starts at level 0, and each entry then writes its Nivå to
 * every non-supervisor user it lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.CompetenceMatrix.ViewModel
{
    public class UserResourceLevel
    {
        public string Username { get; set; }
        public int ResourceLevel { get; set; }

        public string EmployeeType { get; set; }

        public int TeamLeader { get; set; }

        public int Safety { get; set; }
    }

    public class ResourceLevelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            var userVOs = CompetenceMatrixViewModel.RSUsers;
            if (userVOs == null)
            {
                return null;
            }

            // Read dynamically: each item needs Nivå and Resurskompetenser, and each competence
            // needs Användare.
            dynamic values = value;

            List<UserResourceLevel> urls = new List<UserResourceLevel>();

            foreach (dynamic uvo in userVOs)
            {
                urls.Add(new UserResourceLevel { ResourceLevel = 0, Username = uvo.Name });
            }
            try
            {
                // Users with the same name share one group, and only the first of them receives
                // levels.
                ILookup<string, UserResourceLevel> urlsLookup = urls.ToLookup(u => u.Username);

                foreach (var vo in values)
                {
                    int val = vo.Nivå;
                    foreach (var r in vo.Resurskompetenser)
                    {
                        if (r.Användare != null && !r.Användare.SuperVisor)
                        {
                            try
                            {
                                string username = r.Användare.Name;
                                // A later entry overwrites an earlier one. A name missing from
                                // RSUsers makes First throw, and the empty catch skips that user.
                                urlsLookup[username].First().ResourceLevel = val;
                            }
                            catch (Exception)
                            {

                            }
                        }

                    }

                }

                // Rows come back sorted by username. Any other failure returns null.
                return urls.OrderBy(u => u.Username);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
