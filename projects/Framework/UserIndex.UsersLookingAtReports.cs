/*
 * Counts non-excluded users with at least one history entry from the past seven days whose menu
 * page has page type 11.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {


        public int UsersLookingAtReports()
        {
            try
            {
                int num = 0;
                foreach (dynamic item in from x in this.environment.Model.GetItems(RSEntityTypes.RSUser, true)
                                              where !this.excludedUsers.Contains(x.ID)
                                              select x)
                {
                    foreach (dynamic history in item.History)
                    {
                        // Menu and Page are null-checked before PageType, so entries without a
                        // page are skipped rather than throwing.
                        if (history.TimeStamp > RSDateTime.Now.AddDays(-7) && history.Menu != null && history.Menu.Page != null && history.Menu.Page.PageType == 11)
                        {
                            num++;
                            // Stopping at the first match makes a user with several matching
                            // entries still add only one.
                            break;
                        }
                    }
                }
                return num;
            }
            catch (Exception exception)
            {
                // Any failure discards the partial count and reports zero.
                return 0;
            }
        }
    }
}
