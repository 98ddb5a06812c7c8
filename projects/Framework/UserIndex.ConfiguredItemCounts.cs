/*
 * Counts items in environment.Model for four fixed type GUIDs, each by calling GetItems with true
 * and counting the result; only the saved-report count also filters the items.
 */
using System.Linq;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {
        public int InfoScreens()
        {
            return environment.Model.GetItems(new System.Guid("4e42df11-1f29-466b-b281-e5c3c16571dc"), true).Count();
        }

        public int SavedReports()
        {
            // Cast to dynamic binds Page and its members at run time; an item counts only if its
            // Page is non-null, has PageType 11 and has no Parts.
            return environment.Model.GetItems(new System.Guid("177d327c-86b3-11e0-bdb8-d0004924019b"), true).Cast<dynamic>().Where(x => x.Page != null && x.Page.PageType == 11 && x.Page.Parts.Count == 0).Count();
        }

        public int AutoEmails()
        {
            return environment.Model.GetItems(new System.Guid("d4c42182-871e-4e17-8a1b-f8036ae3ee25"), true).Count();
        }

        public int AutoPrintOuts()
        {
            return environment.Model.GetItems(new System.Guid("b2e39df1-c2e5-41af-81dc-082e0d409c6a"), true).Count();
        }
    }
}
