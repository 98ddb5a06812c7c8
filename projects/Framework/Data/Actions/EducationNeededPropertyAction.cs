/*
 * Computes a yes/no value for an item. It counts the Resurskompetenser on those
 * Kompetensobjektsnivåer whose Nivå equals their Kompetensobjekt's Minstakompetens, then compares
 * that total with the item's Minstaflexibilitet.
 */
using System.Linq;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Actions
{
    public class EducationNeededPropertyAction : IPropertyAction
    {
        public object Invoke(IRSProxyItem item)
        {
            var _items = item.GetReferenceInfo("Kompetensobjektsnivåer").Items;

            dynamic minFlex = ((dynamic)item).Minstaflexibilitet;

            var nivaList2 = _items.Cast<dynamic>().Where(c => c.Nivå == c.Kompetensobjekt.Minstakompetens).Select(x => x.Resurskompetenser);
            int count = 0;
            foreach (var nivå in nivaList2)
            {
                count += nivå.Count;
            }

            // Example: two matching levels holding 1 and 2 entries give a count of 3, so
            // Minstaflexibilitet 3 returns "Nej" and Minstaflexibilitet 4 returns "Ja".
            return (count >= minFlex) ? "Nej" : "Ja";
        }
    }
}
