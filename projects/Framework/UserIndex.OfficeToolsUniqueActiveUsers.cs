/*
 * Counts users, other than excluded IDs, that have at least one history entry from the last seven
 * days with a menu page set and operator tools off.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework
{
    /// <summary>
    /// Used to calculate usage data per user
    /// </summary>
    public partial class UserIndex
    {

        public int OfficeToolsUniqueActiveUsers()
        {    
            try
            {
                var activeUsers = 0;
                foreach (var r in environment.Model.GetItems(RSEntityTypes.RSUser, true).Where(x => !excludedUsers.Contains(x.ID)))
                {
                    // History is read through dynamic, so its members are resolved at runtime; a
                    // user without them throws, and the catch then returns zero for the whole
                    // count.
                    foreach (var item in ((dynamic)r).History)
                    {
                        if (item.TimeStamp > RSDateTime.Now.AddDays(-7) && item.Menu != null && item.Menu.Page != null && item.Menu.OperatorToolsEnabled == false)
                        {
                            activeUsers++;
                            // Stops at the first matching entry, so each user adds one at most.
                            break;
                        }
                    }
                }

                return activeUsers;
            }
            catch (Exception)
            {
               return 0;
            }
        }
    }   
}
