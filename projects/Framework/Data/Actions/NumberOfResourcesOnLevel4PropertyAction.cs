/*
 * Sums the Count of Resurskompetenser across the item's Kompetensobjektsnivåer entries whose Nivå
 * is 4.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Data.Actions
{
    /// <summary>
    /// Counts the number of items on dynamic references
    /// </summary>
    public class NumberOfResourcesOnLevel4PropertyAction : IPropertyAction
    {
        public object Invoke(IRSProxyItem item)
        {
            // The items are cast to dynamic, so Nivå and Resurskompetenser are bound at run time
            // rather than checked when compiling.
            var levels = item.GetReferenceInfo("Kompetensobjektsnivåer").Items.Cast<dynamic>().Where(c => c.Nivå == 4).Select(x => x.Resurskompetenser);
            var count = 0;
            // With no level-4 entries the loop never runs and 0 is returned.
            foreach (var level in levels)
                count += level.Count;
            return count;
        }
    }
}
