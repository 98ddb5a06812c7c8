/*
 * Copies one producing unit's prepared report-model records that intersect a time window into a
 * PreparedProductionDataItem. Scraps and reworks go into their own lists, each batch sorted by
 * timestamp. Shifts, setup status, stops, work times, breaks and OEE records all become
 * PreparedIntervalDataItem entries in the single PreparedCalculationIntervals list, flagged by
 * kind and appended in that order without sorting. A record with no end gets the window end;
 * setup, stop and work-time entries are also marked ongoing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PreparedProductionDataItem
    {
        /// <summary>
        /// Appends to the lists already on dataItem rather than replacing them, so a second call
        /// for the same window adds the same entries again. dataItem.ProducingUnit and its Model
        /// are dereferenced before any query, so both must be non-null.
        /// </summary>
        private static void AddDataFromReportModel(IReportModelCache model, DateTime intervalStart, DateTime intervalEnd, Guid producingUnitID, PreparedProductionDataItem dataItem)
        {
            bool scrapFactorExists = false;
            bool scrapUnitsPerCycle = false;
            // The flag is read only when the producing unit has that property; otherwise it stays
            // false and is copied into every scrap and work-time item built below.
            if (TypeHelper.PropertyExist(dataItem.ProducingUnit, "CalculateScrapWithUnitsPerCycle"))
            {
                scrapUnitsPerCycle = dataItem.ProducingUnit.CalculateScrapWithUnitsPerCycle;
            }
            // Whether the model holds an item with this fixed GUID alone decides if scrap reason
            // constants and factors are applied below.
            if (dataItem.ProducingUnit.Model.GetItem(new Guid("b744926a-15d5-40d7-960f-f7a952775d0e")) != null)
            {
                scrapFactorExists = true;
            }
            var scraps = model.PreparedScraps.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (scraps.Count > 0)
            {
                // Scraps whose reason is excluded from OEE are dropped, while scraps with no
                // reason are kept at their raw quantity. With a reason and the model item present,
                // quantity 10, constant 2 and factor 0 give (10 + 2) * 1 = 12, since a zero factor
                // counts as 1; factor 1.5 gives 18.
                dataItem.PreparedScraps.AddRange(scraps.Where(x => x.ScrapReason == null || !x.ScrapReason.ExcludeFromOEE).Select(x => new PreparedScrapDataItem { TimeStamp = x.TimeStamp, UseUnitsPerCycle = scrapUnitsPerCycle, Amount = (x.ScrapReason != null && scrapFactorExists) ? (x.Quantity + x.ScrapReason.Constant) * (x.ScrapReason.Factor == 0 ? 1 : x.ScrapReason.Factor) : x.Quantity }).OrderBy(x => x.TimeStamp));
            }

            var reworks = model.PreparedReworks.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (reworks.Count > 0)
            {
                // A rework with no reason is kept. A reason lacking an ExcludeFromOEE property
                // fails the filter and is dropped, as is one with the flag set.
                dataItem.PreparedReworks.AddRange(reworks.Where(x => x.ReworkReason == null || (TypeHelper.PropertyExist(x.ReworkReason, "ExcludeFromOEE") && !x.ReworkReason.ExcludeFromOEE)).Select(x => new PreparedReworkDataItem { TimeStamp = x.TimeStamp, Amount = x.Quantity }).OrderBy(x => x.TimeStamp));
            }

            var shifts = model.PreparedShifts.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (shifts.Count > 0)
            {
                // The source shift record is kept in ScheduleInstances so later steps can read its
                // schedule data.
                dataItem.PreparedCalculationIntervals.AddRange(shifts.Select(x => new PreparedIntervalDataItem { IntervalStart = x.IntervalStart, IntervalEnd = x.IntervalEnd ?? intervalEnd, HasSchedule = true, ScheduleInstances = new List<dynamic> { x } }));
            }

            var setupStatusIntervals = model.PreparedSetupStatusIntervals.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (setupStatusIntervals.Count > 0)
            {
                dataItem.PreparedCalculationIntervals.AddRange(setupStatusIntervals.Select(x => new PreparedIntervalDataItem { IntervalStart = x.IntervalStart, IntervalEnd = x.IntervalEnd ?? intervalEnd, IsSetup = true, IsOngoing = x.IntervalEnd == null }));
            }

            var stops = model.PreparedStops.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (stops.Count > 0)
            {
                // The stop record itself is stored as Category.
                dataItem.PreparedCalculationIntervals.AddRange(stops.Select(x=> new PreparedIntervalDataItem {IntervalStart = x.IntervalStart, IntervalEnd = x.IntervalEnd ?? intervalEnd, IsOngoing = x.IntervalEnd == null, Category = x}));
            }

            var worktimes = model.PreparedWorkTimes.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (worktimes.Count > 0)
            {
                // Work times without ProductionData are skipped, since every cycle setting is read
                // from it.
                dataItem.PreparedCalculationIntervals.AddRange(worktimes.Where(x=>x.ProductionData!=null).Select(x =>
                {
                    var toReturn =  new PreparedIntervalDataItem
                    {
                        WorkTimes = new List<dynamic> { x },
                        WorkTimeID = x.ID,
                        UseUnitsPerCycleOnScrap = scrapUnitsPerCycle,
                        IntervalStart = x.IntervalStart,
                        IntervalEnd = x.IntervalEnd ?? intervalEnd,
                        IsOngoing = x.IntervalEnd == null,
                        HasWorkTime = true,
                        LongestCycleTime = x.ProductionData.LongestCycleTime,
                        UnitsPerCycle = x.ProductionData.UnitsPerCycle,
                        SetupCycles = x.ProductionData.SetupCycles,
                        ProductionStopThreshold = x.ProductionData.ProductionStopThreshold,
                        OptimalCycleTime = x.ProductionData.OptimalCycleTime,
                        DisableCycleSignalStopHandling = x.ProductionData.DisableCycleSignalStopHandling,
                        ExcludeFromReports = x.ExcludeFromReports,
                        ShortestStopToDisplay  =x.ProductionData.ShortestStopToDisplay,
                        GoalValueOEE = TypeHelper.PropertyExist(x.ProductionData,"GoalValueOEE") && x.ProductionData.GoalValueOEE > 0 ? x.ProductionData.GoalValueOEE : x.ProducingUnit.GoalValueOEE, //If goal value for oee is set on product, then value on product is used, otherwise the value on producingunit
                        AssignedTime = TypeHelper.PropertyExist(x.ProductionData,"AssignedCycleTime") ? x.ProductionData.AssignedCycleTime : 0,
                        ManualProducedUnits = ((IEnumerable<IRSProxyItem>)x.ProducingUnitWorkTimeProducedUnits).Sum(y => (double)((dynamic)y).Quantity),
                        ManualReworkedUnits = ((IEnumerable<IRSProxyItem>)x.ProducingUnitWorkTimeReworks).Sum(y => (double)((dynamic)y).Quantity),
                        ManualScrappedUnits = ((IEnumerable<IRSProxyItem>)x.ProducingUnitWorkTimeScraps).Where(y => ((dynamic)y).ScrapReason == null || !((dynamic)y).ScrapReason.ExcludeFromOEE).Sum(y => (double)((dynamic)y).Quantity),
                    };                   

                    return toReturn;
                }));
            }

            var shiftBreaks = model.PreparedShiftBreaks.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (shiftBreaks.Count > 0)
            {
                // Breaks carry only their span and the HasBreak flag, and are not marked ongoing
                // even when the end is missing.
                dataItem.PreparedCalculationIntervals.AddRange(shiftBreaks.Select(x => new PreparedIntervalDataItem { IntervalStart = x.IntervalStart, IntervalEnd = x.IntervalEnd ?? intervalEnd, HasBreak = true }));
            }

            var oeeIntervals = model.PreparedOEEIntervals.GetIntersectingIntervals(intervalStart, intervalEnd, producingUnitID);
            if (oeeIntervals.Count > 0)
            {
                // The OEE record is kept whole in OEETotalData, and the entry is flagged
                // IsCalculated.
                dataItem.PreparedCalculationIntervals.AddRange(oeeIntervals.Select(x => new PreparedIntervalDataItem { IntervalStart = x.IntervalStart, IntervalEnd = x.IntervalEnd ?? intervalEnd, IsCalculated = true, OEETotalData = x }));
            }
        }
    }
}
