/*
 * Splits a time window into consecutive, non-overlapping segments and merges the prepared
 * intervals that cover each segment into one item. GenerateOEEIntervals adds a bare item spanning
 * the whole window to the production data's intervals, which are clipped to the window.
 * ExtractIntervals then sweeps over their sorted start and end points to cut segments at each
 * boundary. FlattenIntervalCollection combines the intervals active in a segment into flags,
 * limits and per-time manual counts, falling back to the production data defaults. Two static
 * counters accumulate the seconds spent in the gathering and extraction phases across all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public static class RSOEEIntervalGenerator
    {
        /// <summary>
        /// Running totals in seconds, added to by every GenerateOEEIntervals call and never reset
        /// in this class; measured with DateTime.Now rather than RSDateTime.
        /// </summary>
        public static double TimeSpentGettingIntervals, TimeSpentExtractingIntervals;

        /// <summary>
        /// Returns the segments for the window from IntervalStart to its end; a null IntervalEnd
        /// means the window runs up to RSDateTime.Now and is treated as still ongoing.
        /// </summary>
        public static List<PreparedIntervalDataItem> GenerateOEEIntervals(PreparedProductionDataItem ProductionData, DateTime IntervalStart, DateTime? IntervalEnd)
        {
            DateTime Start = DateTime.Now;
            List<PreparedIntervalDataItem> AllIntervals = new List<PreparedIntervalDataItem>();

            DateTime end = (!IntervalEnd.HasValue) ? RSDateTime.Now : IntervalEnd.Value;
            // The bare window item has no schedule, work time or category, so it keeps the whole
            // window covered where no calculation interval exists; its IsOngoing flag later marks
            // the final segment as ongoing when no end was given.
            AllIntervals.Add(new PreparedIntervalDataItem() { IntervalStart = IntervalStart, IntervalEnd = end, IsOngoing = !IntervalEnd.HasValue });
            // Intervals from the production data are clipped before the sweep, so no segment
            // starts before IntervalStart or ends after end.
            AllIntervals.AddRange(ToCappedList(ProductionData.PreparedCalculationIntervals.GetDataInInterval(IntervalStart, end), IntervalStart, end));
            TimeSpentGettingIntervals = TimeSpentGettingIntervals + (DateTime.Now - Start).TotalSeconds;

            Start = DateTime.Now;
            var result = ExtractIntervals(AllIntervals, ProductionData, IntervalStart, end);
            TimeSpentExtractingIntervals = TimeSpentExtractingIntervals + (DateTime.Now - Start).TotalSeconds;
            
            return result;
        }

        /// <summary>
        /// One boundary of an interval for the sweep; StartDate true means the interval becomes
        /// active at Date, false means it stops being active there.
        /// </summary>
        private class IntervalDate
        {
            public DateTime Date { get; set; }
            public PreparedIntervalDataItem Interval { get; set; }
            public bool StartDate { get; set; }
        }

        /// <summary>
        /// Copies each interval with its start raised to at least startDate and its end lowered to
        /// at most endDate, ordered by start; e.g. 07:00–09:00 in an 08:00–16:00 window becomes
        /// 08:00–09:00. An interval lying wholly after the window, say 17:00–18:00, comes out as
        /// 17:00–16:00, with its start after its end.
        /// </summary>
        private static List<PreparedIntervalDataItem> ToCappedList(List<PreparedIntervalDataItem> query, DateTime startDate, DateTime endDate)
        {
            return query.OrderBy(x => x.IntervalStart).Select(x =>
            new PreparedIntervalDataItem()
            {
                IntervalStart = (x.IntervalStart > startDate) ? x.IntervalStart : startDate,
                IntervalEnd = (x.IntervalEnd < endDate) ? x.IntervalEnd : endDate,
                HasScheduleRaw = x.HasScheduleRaw,
                HasSchedule = x.HasSchedule,
                HasBreak = x.HasBreak,
                HasWorkTime = x.HasWorkTime,
                LongestCycleTime = x.LongestCycleTime,
                ShortestStopToDisplay = x.ShortestStopToDisplay,
                ProductionStopThreshold = x.ProductionStopThreshold,
                GoalValueOEE = x.GoalValueOEE,
                UnitsPerCycle = x.UnitsPerCycle,
                OptimalCycleTime = x.OptimalCycleTime,
                SetupCycles = x.SetupCycles,
                AssignedTime = x.AssignedTime,
                Category = x.Category,
                IsOngoing = x.IsOngoing,
                IsSetup = x.IsSetup,
                WorkTimes = x.WorkTimes,
                WorkTimeManualProductiondata = x.WorkTimeManualProductiondata,
                ManualProducedUnits = x.ManualProducedUnits,
                ManualReworkedUnits = x.ManualReworkedUnits,
                ManualScrappedUnits = x.ManualScrappedUnits,
                WorkTimeProductionTime = x.WorkTimeProductionTime,
                DisableCycleSignalStopHandling = x.DisableCycleSignalStopHandling,
                ExcludeFromReports = x.ExcludeFromReports,
                ExcludeFromOEE = x.ExcludeFromOEE,
                IsCalculated = x.IsCalculated,
                OEETotalData = x.OEETotalData,
                ScheduleInstances = x.ScheduleInstances
            }).ToList();
        }

        /// <summary>
        /// Holds one swept segment and the intervals active throughout it, as input to
        /// FlattenIntervalCollection.
        /// </summary>
        private class OEEIntervalCollection
        {
            public DateTime IntervalStart { get; set; }
            public DateTime IntervalEnd { get; set; }
            public List<PreparedIntervalDataItem> Collection = new List<PreparedIntervalDataItem>();
        }

        /// <summary>
        /// Each timestamp where some interval starts or ends becomes a cut point, and each gap
        /// between consecutive distinct cut points yields one flattened item. Example: window
        /// 08:00–16:00 plus A 09:00–10:00 gives 08:00–09:00 {window}, 09:00–10:00 {window, A} and
        /// 10:00–16:00 {window}.
        /// </summary>
        private static List<PreparedIntervalDataItem> ExtractIntervals(List<PreparedIntervalDataItem> AllIntervals, PreparedProductionDataItem ProductionData, DateTime IntervalStart, DateTime IntervalEnd)
        {
            List<PreparedIntervalDataItem> Intervals = new List<PreparedIntervalDataItem>();
            // Each interval yields two points, and the earlier of its two timestamps opens it, so
            // a reversed interval from clipping is still opened and closed once. OrderBy is
            // stable, so points with equal dates keep their list order.
            List<IntervalDate> IntervalDates = AllIntervals.SelectMany(x => new IntervalDate[] { new IntervalDate() { Date = x.IntervalStart, Interval = x, StartDate = x.IntervalStart <= x.IntervalEnd }, new IntervalDate() { Date = x.IntervalEnd, Interval = x, StartDate = x.IntervalEnd < x.IntervalStart } }).OrderBy(d => d.Date).ToList();
            // Starts at DateTime's default value, so the first real date differs from it.
            var lastIntervalStart = new DateTime();

            List<PreparedIntervalDataItem> CurrentCollection = new List<PreparedIntervalDataItem>();

            // The last point has no following date, so it only serves as the end of the final
            // segment; the active set is not updated for it.
            for (var i = 0; i < IntervalDates.Count - 1; i++)
            {
                if (IntervalDates[i].StartDate)
                    CurrentCollection.Add(IntervalDates[i].Interval);
                else
                    CurrentCollection.Remove(IntervalDates[i].Interval);

                // A segment is emitted only at the last point of a given timestamp, after all
                // opens and closes at that time are applied. Because the dates are sorted, each
                // segment has positive length; lastIntervalStart keeps a start date from being
                // used twice.
                if (IntervalDates[i].Date != lastIntervalStart && IntervalDates[i].Date != IntervalDates[i + 1].Date)
                {
                    OEEIntervalCollection collection = new OEEIntervalCollection();
                    collection.IntervalStart = IntervalDates[i].Date;
                    lastIntervalStart = IntervalDates[i].Date;
                    collection.IntervalEnd = IntervalDates[i + 1].Date;
                    // The live list is handed over, not a copy; this works only because
                    // FlattenIntervalCollection reads it immediately, before the next point
                    // changes it.
                    collection.Collection = CurrentCollection;

                    // The date of the overall last point is passed so the flattener can tell which
                    // segment ends the window.
                    Intervals.Add(FlattenIntervalCollection(ProductionData, IntervalDates.Last().Date, collection));
                }
            }            

            return Intervals;
        }

        /// <summary>
        /// Merges the intervals active in one segment into a new item spanning that segment. Flags
        /// are ORed, limits take the smallest non-zero value from work-time intervals, and stop
        /// categories and the producing unit's settings then adjust the schedule, OEE and setup
        /// flags.
        /// </summary>
        private static PreparedIntervalDataItem FlattenIntervalCollection(PreparedProductionDataItem ProductionData, DateTime LastEnd, OEEIntervalCollection interval)
        {
            PreparedIntervalDataItem TimeSpan = new PreparedIntervalDataItem();
            TimeSpan.IntervalStart = interval.IntervalStart;
            TimeSpan.IntervalEnd = interval.IntervalEnd;
            // Union of the work times and manual data across all active intervals, with duplicates
            // removed by Distinct's default equality.
            TimeSpan.WorkTimes.AddRange(interval.Collection.SelectMany(x => x.WorkTimes).Distinct());
            TimeSpan.WorkTimeManualProductiondata.AddRange(interval.Collection.SelectMany(x => x.WorkTimeManualProductiondata).Distinct());
            // Intervals whose ScheduleInstances is null are skipped, so SelectMany never receives
            // a null list.
            TimeSpan.ScheduleInstances = new List<object>(interval.Collection.Where(x => x.ScheduleInstances != null).SelectMany(x => x.ScheduleInstances).Distinct());

            foreach (PreparedIntervalDataItem timeSpanItem in interval.Collection)
            {
                if (timeSpanItem.HasSchedule) { TimeSpan.HasSchedule = true; TimeSpan.HasScheduleRaw = true; }
                if (timeSpanItem.HasWorkTime) TimeSpan.HasWorkTime = true;
                if (timeSpanItem.HasBreak) { TimeSpan.HasBreak = true; }
                // If several active intervals are calculated, the OEE totals of the last one in
                // the active list win.
                if (timeSpanItem.IsCalculated) { TimeSpan.IsCalculated = true; TimeSpan.OEETotalData = timeSpanItem.OEETotalData; }

                // Only intervals with work time contribute limits, goal, units per cycle and
                // manual counts.
                if (timeSpanItem.HasWorkTime)
                {
                    // Zero counts as not set, so the smallest non-zero value wins: 30 and 45 give
                    // 30, while 0 and 45 give 45. The same rule applies to the four limits below.
                    if (timeSpanItem.LongestCycleTime != 0 && (TimeSpan.LongestCycleTime == 0 || TimeSpan.LongestCycleTime > timeSpanItem.LongestCycleTime))
                        TimeSpan.LongestCycleTime = timeSpanItem.LongestCycleTime;
                    if (timeSpanItem.ProductionStopThreshold != 0 && (TimeSpan.ProductionStopThreshold == 0 || TimeSpan.ProductionStopThreshold > timeSpanItem.ProductionStopThreshold))
                        TimeSpan.ProductionStopThreshold = timeSpanItem.ProductionStopThreshold;
                    if (timeSpanItem.ShortestStopToDisplay != 0 && (TimeSpan.ShortestStopToDisplay == 0 || TimeSpan.ShortestStopToDisplay > timeSpanItem.ShortestStopToDisplay))
                        TimeSpan.ShortestStopToDisplay = timeSpanItem.ShortestStopToDisplay;
                    if (timeSpanItem.OptimalCycleTime != 0 && (TimeSpan.OptimalCycleTime == 0 || TimeSpan.OptimalCycleTime > timeSpanItem.OptimalCycleTime))
                        TimeSpan.OptimalCycleTime = timeSpanItem.OptimalCycleTime;
                    if (timeSpanItem.AssignedTime != 0 && (TimeSpan.AssignedTime == 0 || TimeSpan.AssignedTime > timeSpanItem.AssignedTime))
                        TimeSpan.AssignedTime = timeSpanItem.AssignedTime;
                    // Unlike the limits above, the goal takes the largest value among the
                    // work-time intervals.
                    if (TimeSpan.GoalValueOEE == 0 || TimeSpan.GoalValueOEE < timeSpanItem.GoalValueOEE)
                        TimeSpan.GoalValueOEE = timeSpanItem.GoalValueOEE;

                    // Units per cycle add up across overlapping work times, e.g. 2 and 3 give 5.
                    TimeSpan.UnitsPerCycle = TimeSpan.UnitsPerCycle + timeSpanItem.UnitsPerCycle;

                    // Manual counts are turned into a rate per unit of production time before
                    // summing: 120 produced over a WorkTimeProductionTime of 60 adds 2. The check
                    // avoids dividing by zero.
                    if (timeSpanItem.WorkTimeProductionTime > 0)
                    {
                        TimeSpan.ManualProducedUnits = TimeSpan.ManualProducedUnits + (timeSpanItem.ManualProducedUnits / timeSpanItem.WorkTimeProductionTime);
                        TimeSpan.ManualScrappedUnits = TimeSpan.ManualScrappedUnits + (timeSpanItem.ManualScrappedUnits / timeSpanItem.WorkTimeProductionTime);
                        TimeSpan.ManualReworkedUnits = TimeSpan.ManualReworkedUnits + (timeSpanItem.ManualReworkedUnits / timeSpanItem.WorkTimeProductionTime);
                    }
                }

                //Deal with ongoing interval at the end of the last interval
                if (timeSpanItem.IsOngoing && !timeSpanItem.HasWorkTime && timeSpanItem.Category == null && !timeSpanItem.HasSchedule && interval.IntervalEnd == LastEnd)
                    TimeSpan.IsOngoing = true;

                if (timeSpanItem.IsSetup)
                    TimeSpan.IsSetup = true;

                if (timeSpanItem.DisableCycleSignalStopHandling)
                    TimeSpan.DisableCycleSignalStopHandling = true;

                if (timeSpanItem.Category != null)
                {
                    // The first category found is kept unless it has no stop reason, or unless a
                    // later one has a stop reason that excludes from schedule while the kept one
                    // does not.
                    if (TimeSpan.Category == null || TimeSpan.Category.StopReason == null || (timeSpanItem.Category.StopReason != null && timeSpanItem.Category.StopReason.ExcludeFromSchedule && !TimeSpan.Category.StopReason.ExcludeFromSchedule))
                        TimeSpan.Category = timeSpanItem.Category;
                }

                if (timeSpanItem.ExcludeFromReports)
                    TimeSpan.ExcludeFromReports = true;
            }

            // With no work time, none of the limits were set above, so they come from the
            // production data defaults; AssignedTime and GoalValueOEE stay as they are.
            if (!TimeSpan.HasWorkTime)
            {
                TimeSpan.LongestCycleTime = ProductionData.DefaultLongestCycleTime;
                TimeSpan.ProductionStopThreshold = ProductionData.DefaultProductionStopThreshold;
                TimeSpan.ShortestStopToDisplay = ProductionData.DefaultShortestStopToDisplay;
                TimeSpan.OptimalCycleTime = ProductionData.DefaultOptimalCycleTime;
                TimeSpan.UnitsPerCycle = ProductionData.DefaultUnitsPerCycle;
            }

            if (TimeSpan.Category != null && TimeSpan.Category.StopReason != null)
            {
                if (TimeSpan.Category.StopReason.ExcludeFromSchedule)
                    TimeSpan.HasSchedule = false;

                // ExcludeFromOEE and LossReasonCategory are read only when
                // TypeHelper.PropertyExists finds them on the stop reason object; a change-over
                // loss category marks the segment as setup.
                if (TypeHelper.PropertyExists(TimeSpan.Category.StopReason, "ExcludeFromOEE") && TimeSpan.Category.StopReason.ExcludeFromOEE)
                    TimeSpan.ExcludeFromOEE = true;

                if (TypeHelper.PropertyExists(TimeSpan.Category.StopReason, "LossReasonCategory") && TimeSpan.Category.StopReason.LossReasonCategory?.ID == DataRepositoryShared.RSEntityTypes.RSChangeOver)
                    TimeSpan.IsSetup = true;
            }
            else if (!RSOEEDataItem.DisableForcedStoppageWhenNoOrder)
            {
                // With no stop category and no work time, a pulse producing unit's
                // no-active-work-time stop reason can remove the schedule here and exclude the
                // segment from OEE below; RSOEEDataItem.DisableForcedStoppageWhenNoOrder switches
                // this off.
                if ((TimeSpan.Category == null || TimeSpan.Category.StopReason == null) && !TimeSpan.HasWorkTime && TimeSpan.HasSchedule)
                {
                    if (ProductionData.PulseProducingUnit && ProductionData.ProducingUnit.NoActiveWorkTimeStopReason != null && ProductionData.ProducingUnit.NoActiveWorkTimeStopReason.ExcludeFromSchedule)
                        TimeSpan.HasSchedule = false;
                }

                if ((TimeSpan.Category == null || TimeSpan.Category.StopReason == null) && !TimeSpan.HasWorkTime)
                {
                    if (ProductionData.PulseProducingUnit && ProductionData.ProducingUnit.NoActiveWorkTimeStopReason != null && ProductionData.ProducingUnit.NoActiveWorkTimeStopReason.ExcludeFromOEE)
                        TimeSpan.ExcludeFromOEE = true;
                }
            }

            // Breaks and report exclusions clear HasSchedule last, overriding every step above,
            // while HasScheduleRaw keeps the merged value.
            if (TimeSpan.ExcludeFromReports || TimeSpan.HasBreak)
                TimeSpan.HasSchedule = false;

            return TimeSpan;
        }
    }
}
