/*
 * Each action takes a proxy item and reads its "Kompetensobjektsnivåer" reference. It keeps only
 * entries whose Nivå equals a fixed level (1, 2 or 3), adds up the Count of each entry's
 * Resurskompetenser, and returns the total boxed as object.
 */
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Actions {
    public class NumberOfResourcesOnLevel1PropertyAction : IPropertyAction {
        public object Invoke(IRSProxyItem item) {
            // Entries are dynamic, so Nivå and Resurskompetenser are bound at runtime, and an
            // entry missing either member throws instead of being skipped.
            var resourceSkills = item
                .GetReferenceInfo("Kompetensobjektsnivåer")
                .Items
                .Cast<dynamic>()
                .Where(c => c.Nivå == 1)
                .Select(x => x.Resurskompetenser);
            // If no entry has Nivå 1 the loop never runs and 0 is returned; level-1 entries with
            // counts 3 and 4 give 7.
            int count = 0;
            foreach (var resourceSkill in resourceSkills) {
                count += resourceSkill.Count;
            }
            return count;
        }
    }

    public class NumberOfResourcesOnLevel2PropertyAction : IPropertyAction {
        public object Invoke(IRSProxyItem item) {
            var resourceSkills = item
                .GetReferenceInfo("Kompetensobjektsnivåer")
                .Items
                .Cast<dynamic>()
                .Where(c => c.Nivå == 2)
                .Select(x => x.Resurskompetenser);
            int count = 0;
            // The filter and projection run lazily, entry by entry, as this loop enumerates them.
            foreach (var resourceSkill in resourceSkills) {
                count += resourceSkill.Count;
            }
            return count;
        }
    }

     public class NumberOfResourcesOnLevel3PropertyAction : IPropertyAction {
        public object Invoke(IRSProxyItem item) {
            var resourceSkills = item
                .GetReferenceInfo("Kompetensobjektsnivåer")
                .Items
                .Cast<dynamic>()
                .Where(c => c.Nivå == 3)
                .Select(x => x.Resurskompetenser);
            int count = 0;
            foreach (var resourceSkill in resourceSkills) {
                count += resourceSkill.Count;
            }
            return count;
        }
    }
}
