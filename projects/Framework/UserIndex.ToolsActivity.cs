/*
 * Counts recent activity for UserIndex by reading items from environment.Model through dynamic
 * members. One method counts history entries from the last seven days, skipping excluded users,
 * whose menu has a page and operator tools switched off. The other sums operator tool clicks over
 * all page diagnostics.
 */
namespace ALNEVIO.RSProduction.Framework
{
   using ALNEVIO.RSProduction.Data.Client.Model;
   using Data.Model;
   using DataRepositoryShared;
   using System;
   using System.Collections.Generic;
   using System.Dynamic;
   using System.Linq;
   using UI.Model;

    public partial class UserIndex
   {
     
      public int OfficeToolsActivity()
      {
         try
         {
            int count = 0;

            // Each qualifying history entry adds one, so a user with three such entries
            // contributes three.
            foreach (dynamic user in environment.Model.GetItems(RSEntityTypes.RSUser, true).Where(x => !excludedUsers.Contains(x.ID)))
               foreach (dynamic historyEntry in user.History)
                    if ((historyEntry.TimeStamp > RSDateTime.Now.AddDays(-7)) && historyEntry.Menu != null && historyEntry.Menu.Page != null && historyEntry.Menu.OperatorToolsEnabled == false)
                    count++;

            return count;
         }
         catch (Exception)
         {
            // Any exception, such as a missing dynamic member, returns 0, which looks the same as
            // no activity.
            return 0;
         }
      }
      
      public double OperatorToolsActivity()
      {
         try
         {
            double clicks = 0;

            foreach (dynamic pageDiagnostic in environment.Model.GetItems(RSEntityTypes.PageDiagnostic, true)) 
               clicks += pageDiagnostic.OperatorToolsClicks;

            return clicks;
         }
         catch (Exception)
         {
            return 0;
         }
      }
   }
}
