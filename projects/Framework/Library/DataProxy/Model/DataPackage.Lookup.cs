/*
 * Looks up a package's records for a proxy item: items on the same producing unit whose intervals
 * overlap the item's, and the work time or stop that shares the item's ID.
 */
using ProtoBuf;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        public IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem> GetOverlappingItems(IEnumerable<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem> items, ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem item)
        {
            // Members are bound at runtime through dynamic, so a missing member throws only when
            // called. Interval ends count as overlapping: [5,10] matches [10,12].
            return items.Where(x => ((dynamic)x).ProducingUnit == ((dynamic)item).ProducingUnit
                && ((dynamic)x).IntervalEnd >= ((dynamic)item).IntervalStart
                && ((dynamic)x).IntervalStart <= ((dynamic)item).IntervalEnd);
        }

        public CompressedProducingUnitWorkTime GetWorkTime(ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem item)
        {
            // Returns the first work time with a matching ID, or the default when none match.
            return this.WorkTimes.Where(x => x.ID == item.ID).FirstOrDefault();
        }

        public CompressedStop GetStop(ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem item)
        {
            // Matches on ID in the same way as GetWorkTime, but over Stops.
            return this.Stops.Where(x => x.ID == item.ID).FirstOrDefault();
        }
    }
}
