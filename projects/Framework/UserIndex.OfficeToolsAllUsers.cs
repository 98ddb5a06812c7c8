/*
 * Counts the users outside the excluded set who have at least one history entry from the last 180
 * days on a menu that has a page and has operator tools turned off.
 */
namespace ALNEVIO.RSProduction.Framework
{
    using DataRepositoryShared;
    using ALNEVIO.RSProduction.Data.Client.Model;
    using Data.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UI.Model;

    public partial class UserIndex
    {

        public int OfficeToolsAllUsers()
        {
            try
            {
                int total = 0;

                foreach (dynamic user in environment.Model.GetItems(RSEntityTypes.RSUser, true).Where(x => !excludedUsers.Contains(x.ID)))
                {
                    foreach (var statistic in user.History)
                    {
                       if (statistic.TimeStamp > RSDateTime.Now.AddDays(-180) && statistic.Menu != null && statistic.Menu.Page != null && statistic.Menu.OperatorToolsEnabled == false)
                       {
                            total++;
                            // Stops at the first matching entry, so each user adds at most one to
                            // the total.
                            break;
                        }
                    }
                }

                return total;
            }
            catch (Exception)
            {
                // A failure partway through discards the partial count and reports zero.
                return 0;
            }
        }
    }
}
