/*
 * Builds a data-health summary for one OEE item by sorting its stop items into categorized and
 * uncategorized ones, and takes the production figures outside schedule and outside work time from
 * CalculateProductionOutsideOrderOnSchedule.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {
        public dynamic CalculateDataHealthItem(dynamic oeeItem, List<ProductionDataInterval> scheduleCalculationIntervals = null)
        {
            dynamic retVal = new ExpandoObject();
            // Passed schedule intervals only affect the production figures; stop items below still
            // come from oeeItem.ProductionIntervals.
            var intervals = scheduleCalculationIntervals ?? oeeItem.ProductionIntervals;
            var groupedProduction = CalculateProductionOutsideOrderOnSchedule(intervals); ;

            double unclassified = 0;
            double durationUnclassified = 0;

            List<RSStopItem> stopItems = RSStopItem.GetRSStopItemsInProductionIntervals(oeeItem.ProductionIntervals);
            var toBeConvertedGroup = stopItems.Where(x => x.Category == null).ToList();
            // Uncategorized micro-stops go to durationUnclassified and other uncategorized stops
            // to unclassified.
            foreach (dynamic item in toBeConvertedGroup)
            {
                if (item.IsMicroStop)
                {
                    durationUnclassified += item.Duration;
                }
                else
                {
                    unclassified += item.Duration;
                }
            }

            // Stops sharing a Category form one group, so NumberOfReasonsTotal counts distinct
            // categories, not stops.
            var convertedGroup = stopItems.Where(x => x.Category != null).GroupBy(x => x.Category).ToList();

            retVal.NumberOfReasonsTotal = convertedGroup.Count;
            retVal.UncategorizedStopTime = Math.Round(unclassified, 1);
            // Uncategorized micro-stop time is removed, e.g. 20 minus 0.5 gives 19.5.
            retVal.TotalStopTime = Math.Round(oeeItem.TotalStopTimeDuration_data - durationUnclassified, 1);

            retVal.ProducedOutsideSchedule = Math.Round(groupedProduction.ProducedOutsideSchedule, 0);
            retVal.ProducedTotal = Math.Round(oeeItem.ProducedUnits_Total_data, 0);

            retVal.ProducedWithoutWorktime = Math.Round(groupedProduction.ProducedWithoutWorktime, 0);
            retVal.NoWorkTimeStopDuration = Math.Round(oeeItem.NoWorkTimeStopDuration_data, 1);
                        
            // Unlike the other values, this is not rounded.
            retVal.TotalScheduledTime = oeeItem.ScheduledDuration_data;

            return retVal;
        }
    }
}
