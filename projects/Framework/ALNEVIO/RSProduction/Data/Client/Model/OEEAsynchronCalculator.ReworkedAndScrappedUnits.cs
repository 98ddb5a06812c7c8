/*
 * Totals reworked and scrapped units over a time interval, per production unit and per station,
 * from the prepared production data. Both methods load the items in the interval, group them by
 * production unit and then by station, and sum each station's amounts. The result is a nested
 * dictionary keyed by production unit ID, then station ID. Scrap amounts can also be scaled by the
 * OEE interval's units per cycle.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {

        /// <summary>
        /// Returns production unit ID mapped to station ID mapped to the summed rework Amount; an
        /// interval with no items gives an empty dictionary.
        /// </summary>
        private Dictionary<Guid, Dictionary<Guid, Double>> ReworkedUnitsInInterval(DateTime intervalStart, DateTime intervalEnd)
        {
            Dictionary<Guid, Dictionary<Guid, Double>> output = new Dictionary<Guid, Dictionary<Guid, Double>>();
            List<PreparedReworkDataItem> rawData = ProductionData.PreparedReworks.GetDataInInterval(intervalStart, intervalEnd).Cast<PreparedReworkDataItem>().ToList();

            // Groups on the ProductionUnit object itself, not its ID, so grouping follows that
            // type's equality.
            List<IGrouping<Object, PreparedReworkDataItem>> instances = (from PreparedReworkDataItem c in rawData
                                                                         group c by c.ProductionUnit into g
                                                                         select g).ToList();

            foreach (IGrouping<Object, PreparedReworkDataItem> instance in instances)
            {
                // A null production unit is stored under Guid.Empty. Each group must resolve to a
                // distinct ID, because Add throws on a duplicate key.
                Guid pu = new Guid();
                // Every group holds at least one item, so FirstOrDefault returns an item here.
                if (instance.FirstOrDefault().ProductionUnit != null)
                    pu = (Guid)instance.FirstOrDefault().ProductionUnit.ID;

                Dictionary<Guid, Double> stationAmounts = new Dictionary<Guid, Double>();
                List<IGrouping<Object, PreparedReworkDataItem>> stationGroups = (from PreparedReworkDataItem c in instance
                                                                                 group c by c.Station into g
                                                                                 select g).ToList();
                foreach (IGrouping<Object, PreparedReworkDataItem> stationGroup in stationGroups)
                {
                    Guid station = new Guid();
                    if (stationGroup.FirstOrDefault().Station != null)
                        station = (Guid)stationGroup.FirstOrDefault().Station.ID;
                    // Example: rework items of 3 and 2 at one station give 5.
                    Double amount = stationGroup.Sum(x => x.Amount);

                    stationAmounts.Add(station, amount);
                }
                output.Add(pu, stationAmounts);
            }
            return output;
        }

        /// <summary>
        /// Same shape and key rules as the rework totals; OEEInterval only supplies the
        /// units-per-cycle factor.
        /// </summary>
        private Dictionary<Guid, Dictionary<Guid, Double>> ScrappedUnitsInInterval(DateTime intervalStart, DateTime intervalEnd, PreparedIntervalDataItem OEEInterval)
        {
            Dictionary<Guid, Dictionary<Guid, Double>> output = new Dictionary<Guid, Dictionary<Guid, Double>>();
            List<PreparedScrapDataItem> rawData = ProductionData.PreparedScraps.GetDataInInterval(intervalStart, intervalEnd).Cast<PreparedScrapDataItem>().ToList();

            List<IGrouping<Object, PreparedScrapDataItem>> instances = (from PreparedScrapDataItem c in rawData
                                                                        group c by c.ProductionUnit into g
                                                                        select g).ToList();

            foreach (IGrouping<Object, PreparedScrapDataItem> instance in instances)
            {
                Guid pu = new Guid();
                if (instance.FirstOrDefault().ProductionUnit != null)
                    pu = (Guid)instance.FirstOrDefault().ProductionUnit.ID;

                Dictionary<Guid, Double> stationAmounts = new Dictionary<Guid, Double>();
                List<IGrouping<Object, PreparedScrapDataItem>> stationGroups = (from PreparedScrapDataItem c in instance
                                                                                group c by c.Station into g
                                                                                select g).ToList();
                foreach (IGrouping<Object, PreparedScrapDataItem> stationGroup in stationGroups)
                {
                    Guid station = new Guid();
                    if (stationGroup.FirstOrDefault().Station != null)
                        station = (Guid)stationGroup.FirstOrDefault().Station.ID;
                    // Example: with UnitsPerCycle 4, an item of 2 marked UseUnitsPerCycle counts 8
                    // and an unmarked item of 2 counts 2, so the station totals 10.
                    Double amount = stationGroup.Sum(x => (x.UseUnitsPerCycle) ? x.Amount * OEEInterval.UnitsPerCycle : x.Amount);

                    stationAmounts.Add(station, amount);
                }
                output.Add(pu, stationAmounts);
            }
            return output;
        }
    }
}
