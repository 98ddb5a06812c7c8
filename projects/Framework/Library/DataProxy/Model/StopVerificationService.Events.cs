using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        /// <summary>
        /// The unit's enabled categorized stops as production events (interval start to end).
        /// </summary>
        private static List<ProductionEvent> GetStopProductionEvents(dynamic unit)
        {
            return ((RSReferenceCollectionBase)unit.CategorizedStops).Cast<dynamic>()
                .Where(stop => !stop.Disabled)
                .Select(stop => new ProductionEvent(stop.IntervalStart, stop.IntervalEnd, stop))
                .Cast<ProductionEvent>()
                .ToList();
        }

        /// <summary>
        /// Adds the unit's cycles as production events, from their first to their last time stamp.
        /// </summary>
        private static void GetCycleProductionEvents(dynamic unit, List<ProductionEvent> events)
        {
            foreach (dynamic cycle in (RSReferenceCollectionBase)unit.ProducingUnitCycles)
            {
                if (cycle.TimeStamp != null)
                    events.Add(new ProductionEvent(cycle.TimeStamp, cycle.LastTimeStamp, cycle));
            }
        }
    }
}
