namespace ALNEVIO.RSProduction.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils.Time;
    using ALNEVIO.RSProduction.Data.Client.Model;

    public partial class DataExtractor : IDataExtractor
    {
        /// <summary>
        /// Method to get all the interval items between the given time range devided by the pareto category.
        /// </summary>
        /// <param name="producingUnit"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="model"></param>
        /// <param name="includeMicrostops"></param>
        /// <returns></returns>
        public List<ReportDataItem> GetStopsByCategory(IRSProxyItem producingUnit, DateTime startTime, Nullable<DateTime> endTime, IDataModel model, bool includeMicrostops, bool includeUncategorized)
        {
            List<ReportDataItem> lResult = new List<ReportDataItem>();

            // Fetch the stops once; all three groupings below filter this same list, so each stop
            // is counted in at most one group.
            var items = RSStopItem.GetRSStopItemsInIntervalList(producingUnit, startTime, endTime, 0, false, true, true, true, false);

            // Compile the list of the stops by category
            lResult.AddRange(items.Where(x => x.Category != null).GroupBy(stop => stop.Category).Select((g) =>
            {
                // Each group has at least one stop, so FirstOrDefault here always returns an item,
                // and all its stops share this category.
                ReportDataItem item = new ReportDataItem();
                item.GroupCaption = g.FirstOrDefault().Category.Name;
                item.Color = g.FirstOrDefault().Category.Color;
                // Durations are summed in seconds and then formatted, e.g. stops of 90 s and 30 s
                // give 120 s.
                item.DisplayPoint = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds).FormatTimeSpan();
                item.Field1 = g.Count(); // cnt
                item.Field2 = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds); // sum
                item.Field3 = g.FirstOrDefault().Category; // category
                // Only the first stop's microstop flag is taken, so a category mixing microstops
                // and normal stops reports whichever came first.
                item.Field4 = g.FirstOrDefault().IsMicroStop; // ismicrostop flag
                item.Payload = g.ToList();
                return item;
            }).ToList());

            // Compile the list of the microstops
            if (includeMicrostops)
            {
                // The key IsMicroStop is true for every stop that passes the filter, so this
                // yields at most one group; with no uncategorized microstops nothing is added.
                lResult.AddRange(items.Where(x => x.Category == null).Where(x => x.IsMicroStop).GroupBy(stop => stop.IsMicroStop).Select((g) =>
                {
                    ReportDataItem item = new ReportDataItem();
                    item.GroupCaption = g.FirstOrDefault().StopReasonCaption;
                    item.Color = "#CDCDCD";
                    item.DisplayPoint = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds).FormatTimeSpan();
                    item.Field1 = g.Count(); // cnt
                    item.Field2 = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds); // sum
                    item.Field3 = g.FirstOrDefault().Category; // category
                        item.Field4 = g.FirstOrDefault().IsMicroStop; // ismicrostop flag
                item.Payload = g.ToList();
                    return item;
                }).ToList());
            }

            // Compile the list of the uncategorized stops
            if (includeUncategorized)
            {
                // The key is false for every stop that passes the filter, so all uncategorized
                // non-microstops form at most one group, and none is added when there are none.
                lResult.AddRange(items.Where(x => x.Category == null).Where(x => !x.IsMicroStop).GroupBy(stop => stop.IsMicroStop).Select((g) =>
                {
                    ReportDataItem item = new ReportDataItem();
                    item.GroupCaption = g.FirstOrDefault().StopReasonCaption;
                    item.Color = "#FF0000";
                    item.DisplayPoint = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds).FormatTimeSpan();
                    item.Field1 = g.Count(); // cnt
                    item.Field2 = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds); // sum
                    item.Field3 = g.FirstOrDefault().Category; // category
                        item.Field4 = g.FirstOrDefault().IsMicroStop; // ismicrostop flag
                item.Payload = g.ToList();
                    return item;
                }).ToList());
            }

            // Order is categories first, then the microstop group, then the uncategorized group;
            // no sorting by count or duration is done here.
            return lResult;
        }

        /// <summary>
        /// Method to get all the interval items between the given time range devided by the pareto category.
        /// </summary>
        /// <param name="producingUnit"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<ReportDataItem> GetStopsByCategory(IRSProxyItem producingUnit, DateTime startTime, Nullable<DateTime> endTime, IDataModel model)
        {
            // Both optional groups are off, so only stops with a category are returned.
            return this.GetStopsByCategory(producingUnit, startTime, endTime, model, false, false);
        }
    }
}
