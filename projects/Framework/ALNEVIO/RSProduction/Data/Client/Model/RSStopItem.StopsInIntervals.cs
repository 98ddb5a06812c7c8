/*
 * Finds stop items for producing units over time intervals. The input intervals are stitched and
 * grouped by producing unit. Each interval is then passed to GetRSStopItemsInIntervalList, which
 * prepares report-model data for that single interval, generates OEE intervals from it and
 * extracts stops from them, latest first. GetRSStopItemsInInterval returns the same list wrapped
 * in a reference collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem
    {
        /// <summary>
        /// Another name for Category; reads and writes go straight through to it.
        /// </summary>
        public IRSProxyItem StopCategory
        {
            get { return Category; }
            set { Category = value; }
        }

        public static List<RSStopItem> GetRSStopItemsInProductionIntervals(List<ProductionDataInterval> intervals, bool onlyScheduledStops = true)
        {
            var stitched = StitchIntervals(intervals);
            List<RSStopItem> list = new List<RSStopItem>();
            // The unit comes from each group's first element. Every element in a group shares the
            // same ProducingUnit key, so any element would give the same unit.
            foreach (var grouped in stitched.GroupBy(p => p.ProducingUnit).Select(g => new { Intervals = g, unit = g.FirstOrDefault().ProducingUnit}).ToList())
            {

                foreach (var interval in grouped.Intervals)
                {
                    // Amount 0 means the loop in GetRSStopItemsInIntervalList never stops early.
                    // Of the filters, only the scheduled-stop choice is passed through.
                    list.AddRange(
                    RSStopItem.GetRSStopItemsInIntervalList(grouped.unit, interval.IntervalStart,
                        interval.IntervalEnd, 0, false, false, onlyScheduledStops, false));
                }
            }
            return list;
        }

        private static List<ProductionDataInterval> StitchIntervals(List<ProductionDataInterval> intervals)
        {
            return Library.DataProxy.Helpers.IntervalHelper.StitchIntervals(intervals);
        }

        public static List<RSStopItem> GetRSStopItemsInIntervalList(dynamic producingUnit, DateTime intervalStart, DateTime? intervalEnd, int amount, bool onlyNoCategory, bool onlyProductionStop, bool onlyScheduled, bool onlyVisibleStops, bool disableCompressedData = false)
        {
            var list = new List<RSStopItem>();

            try
            {
                dynamic preparedProductionData = PreparedProductionDataItem.PrepareDataUsingReportModel(producingUnit, new List<ProductionDataInterval> { new ProductionDataInterval() { IntervalStart = intervalStart, IntervalEnd = intervalEnd } }, producingUnit.Model, producingUnit.Model.ReportModel, true, true);
                // Zero-length intervals are dropped. Sorting by descending end makes stops collect
                // latest first, which decides which ones survive when amount cuts the list short.
                var stops =
                    ((List<PreparedIntervalDataItem>)RSOEEIntervalGenerator.GenerateOEEIntervals(preparedProductionData, intervalStart, intervalEnd)).Where(x => x.IntervalStart != x.IntervalEnd).OrderByDescending(x => x.IntervalEnd).ToList();

                foreach (var item in stops)
                {
                    // Passes on the remaining quota: with amount 5 and 3 stops already found,
                    // ExtractStops gets 2. An amount of 0 or less passes 0.
                    list.AddRange(
                        RSStopItem.ExtractStops(producingUnit, preparedProductionData, item, amount <= 0 ? 0 : amount - list.Count, onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops, disableCompressedData));
                    if (amount != 0 && list.Count >= amount) break;
                }

                // One extraction can add more than the quota, so the result is trimmed to exactly
                // amount.
                if (amount > 0 && list.Count > amount)
                    return list.Take(amount).ToList();
            }
            catch { }

            // If an exception is thrown, the items collected before it are returned.
            return list;
        }
        /// <summary>
        /// Clears the producing unit and the _MiscCategory and _CategorizedStop references; no
        /// other fields are touched.
        /// </summary>
        public void Dispose()
        {
            ProducingUnit = null;
            _MiscCategory = null;
            _CategorizedStop = null;
        }

        public static RSReferenceCollectionBase GetRSStopItemsInInterval(dynamic producingUnit, DateTime intervalStart, DateTime? intervalEnd, int amount, bool onlyNoCategory, bool onlyProductionStop, bool onlyScheduled, bool onlyVisibleStops)
        {
            // disableCompressedData keeps its default of false here.
            List<RSStopItem> collection = GetRSStopItemsInIntervalList(producingUnit, intervalStart, intervalEnd, amount, onlyNoCategory,
                onlyProductionStop, onlyScheduled, onlyVisibleStops);
            var reference = new RSReferenceCollectionBase();

            foreach (var item in collection)
            {
                reference.Add(item);
            }

            return reference;
        }
    }
}
