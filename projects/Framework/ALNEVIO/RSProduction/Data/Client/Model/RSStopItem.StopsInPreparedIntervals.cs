/*
 * Collects stop items for a list of prepared time intervals. Production data is prepared once over
 * the span from the earliest start to the latest end, then stops are extracted for each interval
 * from that shared data and appended in input order.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        public static List<RSStopItem> GetRSStopItemsInInterval(dynamic producingUnit, List<PreparedIntervalDataItem> timeIntervals)
        {
            var result = new List<RSStopItem>();

            // Preparing one covering span lets every interval reuse the same data. Because
            // producingUnit is dynamic, these calls resolve at runtime.
            var productionData = PreparedProductionDataItem.PrepareDataUsingReportModel(producingUnit, new List<ProductionDataInterval>
            {
                new ProductionDataInterval
                {
                    // If timeIntervals is empty, both bounds fall back to their type's default
                    // value.
                    IntervalStart = timeIntervals.OrderBy(x => x.IntervalStart).Select(x => x.IntervalStart).FirstOrDefault(),
                    IntervalEnd = timeIntervals.OrderByDescending(x => x.IntervalEnd).Select(x => x.IntervalEnd).FirstOrDefault()
                }
            }, producingUnit.Model, producingUnit.Model.ReportModel, true, true);

            foreach (var timeInterval in timeIntervals)
            {
                // Results are appended without any deduplication.
                result.AddRange(RSStopItem.ExtractStops(producingUnit, productionData, timeInterval, 0, false, false, false, false));
            }

            return result;

        }

    }
}
