/*
 * Exercises the interval and OEE data-proxy code through xUnit facts. It covers an interval list's
 * overlap query, a report list keyed by item and producing unit, and the OEE calculator fed with
 * hand-built schedule, break, work-time, cycle and scrap intervals. It also covers the OEE
 * interval generator's merging of overlapping work times and a segmented time-series log that
 * receives values out of order. Times are hour or minute offsets from one fixed start, so every
 * expected figure can be traced by hand. The OEE facts set two static switches on RSOEEDataItem
 * before calculating, and that state is process-wide, shared with any other code that reads it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Model;
using Xunit;

namespace Tests
{
    public class DataProxyTests
    {
        /// <summary>
        /// Builds an interval of whole hours on the fixed day; equal start and end hours give a
        /// zero-length item.
        /// </summary>
        private static PreparedIntervalDataItem Item(int startHour, int endHour)
        {
            var day = new DateTime(2024, 3, 4);
            return new PreparedIntervalDataItem { IntervalStart = day.AddHours(startHour), IntervalEnd = day.AddHours(endHour) };
        }

        [Fact]
        public void IntervalListReturnsOnlyItemsOverlappingThePeriod()
        {
            var morning = Item(6, 10);
            var noon = Item(10, 14);
            var evening = Item(18, 22);
            var instant = Item(12, 12);
            // The items are added out of start order, evening first, so the query cannot lean on
            // insertion order.
            var list = new IntervalList<PreparedIntervalDataItem> { evening, morning, noon, instant };
            var day = new DateTime(2024, 3, 4);

            // The query runs from 09:00 to 12:00:00.500. Morning (06–10) overlaps from 09 to 10,
            // noon (10–14) overlaps from 10 on, and instant sits at 12:00 inside the period.
            // Evening starts at 18 and stays out.
            var found = list.GetDataInInterval(day.AddHours(9), day.AddHours(12).AddMilliseconds(500));

            // The zero-length item at 12:00 is found through its one-second span.
            Assert.Equal(new[] { morning, noon, instant }.OrderBy(x => x.IntervalStart), found.OrderBy(x => x.IntervalStart));
            // Items that only touch the period at 14:00 and 18:00 are left out.
            Assert.Empty(list.GetDataInInterval(day.AddHours(14), day.AddHours(18)));
            // A period whose end lies before its start (12:00 back to 09:00) is expected to find
            // nothing rather than throw.
            Assert.Empty(list.GetDataInInterval(day.AddHours(12), day.AddHours(9)));
        }

        /// <summary>
        /// The report list is given items whose only member is a Guid ID, which GetItem later looks
        /// them up by.
        /// </summary>
        public class Stop
        {
            public Guid ID { get; set; }
        }

        [Fact]
        public void SortedIntervalReportListFindsItemsPerUnitAndForgetsRemovedOnes()
        {
            var day = new DateTime(2024, 3, 4);
            var unitA = new RSProxyItem { ID = Guid.NewGuid() };
            var unitB = new RSProxyItem { ID = Guid.NewGuid() };
            var early = new Stop { ID = Guid.NewGuid() };
            var ongoing = new Stop { ID = Guid.NewGuid() };
            var other = new Stop { ID = Guid.NewGuid() };
            // Each entry is added with the item, its start, an end that may be null for an open
            // interval, and the producing unit it belongs to.
            var list = new SortedIntervalReportList<Stop>();
            list.AddIntervalItem(early, day.AddHours(6), day.AddHours(7), unitA);
            list.AddIntervalItem(ongoing, day.AddHours(9), null, unitA);
            list.AddIntervalItem(other, day.AddHours(6), day.AddHours(8), unitB);

            // From 05:00 to 08:00 on unit A only early (06–07) qualifies: ongoing starts at 09:00,
            // and other belongs to unit B.
            Assert.Equal(new[] { early }, list.GetIntersectingIntervals(day.AddHours(5), day.AddHours(8), unitA.ID));
            // An open end overlaps every later period.
            Assert.Equal(new[] { ongoing }, list.GetIntersectingIntervals(day.AddDays(3), day.AddDays(4), unitA.ID));
            // Without a unit ID the query spans all units. The period 06:30–07:30 meets early on
            // unit A and other on unit B, while ongoing starts later, which gives two.
            Assert.Equal(2, list.GetIntersectingIntervals(day.AddHours(6.5), day.AddHours(7.5)).Count);
            Assert.Same(other, list.GetItem(other.ID));

            // Moving an item to a new span replaces its old entry.
            list.AddIntervalItem(early, day.AddHours(12), day.AddHours(13), unitA, true);
            // After early moves to 12:00–13:00, the 05:00–08:00 query on unit A comes back empty,
            // so the old 06:00–07:00 entry did not stay beside the new one.
            Assert.Empty(list.GetIntersectingIntervals(day.AddHours(5), day.AddHours(8), unitA.ID));

            // Removal must drop the item from both the ID lookup and the per-unit interval search.
            list.RemoveItem(other);
            Assert.Null(list.GetItem(other.ID));
            Assert.Empty(list.GetIntersectingIntervals(day, day.AddDays(1), unitB.ID));
        }
            /// <summary>
            /// Builds a dynamic object by writing each member through the expando's dictionary
            /// view, so the calculator's dynamic reads of names such as ID or TimeStamp find them.
            /// </summary>
            private static dynamic Expando(params (string Name, object Value)[] members)
        {
            IDictionary<string, object> item = new ExpandoObject();
            foreach (var member in members)
                item[member.Name] = member.Value;
            return item;
        }

        [Fact]
        public void OEECalculationLeavesBreaksOutOfScheduleAndCountsCyclesScrapAndOptimalUnits()
        {
            var day = new DateTime(2024, 3, 4);
            // Without a work time no stop is forced and cycles are not searched for gaps.
            RSOEEDataItem.DisableForcedStoppageWhenNoOrder = true;
            // Both switches are static, so their values hold for every later calculation in the
            // same process, not only this one.
            RSOEEDataItem.CalculateManualScrapInTime = false;
            // The unit has no model and has cycle-signal stop handling disabled.
            var unit = Expando(("ID", Guid.NewGuid()), ("Model", null), ("DisableCycleSignalStopHandling", true));
            // Each cycle spans fromHour to toHour with its quantity and measured cycle times of 70
            // s at most and 40 s at least. The longest and shortest figures asserted below come
            // from these.
            PreparedCycleDataItem Cycle(double fromHour, double toHour, long quantity) => new PreparedCycleDataItem(Expando(("ID", Guid.NewGuid()),
                ("TimeStamp", day.AddHours(fromHour)), ("LastTimeStamp", day.AddHours(toHour)), ("Quantity", quantity), ("MaxCycleTime", 70.0), ("MinCycleTime", 40.0)));

            // With no work time in this fact, the producing data's defaults of 50 s per cycle and
            // one unit per cycle are the only cycle settings.
            var data = new PreparedProductionDataItem { ProducingUnit = unit, DefaultOptimalCycleTime = 50, DefaultUnitsPerCycle = 1 };
            // The scheduled interval 08:00–10:00 covers the whole calculation period, and the
            // break 09:00–09:15 lies inside it.
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(8), IntervalEnd = day.AddHours(10), HasSchedule = true, ScheduleInstances = new List<dynamic>() });
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(9), IntervalEnd = day.AddHours(9.25), HasBreak = true });
            // The quantities 40 and 50 add up to the 90 produced units asserted below; both cycles
            // lie in scheduled time outside the break.
            data.PreparedCycles.Add(Cycle(8, 8.75, 40));
            data.PreparedCycles.Add(Cycle(9.5, 9.9, 50));
            // A scrap of 9 units at 09:36, inside scheduled time, is the expected scrapped figure.
            data.PreparedScraps.Add(new PreparedScrapDataItem { TimeStamp = day.AddHours(9.6), Amount = 9 });

            // One calculation period, 08:00–10:00, is passed in.
            var result = new OEEAsynchronCalculator(data).Calculate(new List<PreparedIntervalDataItem> { Item(8, 10) });

            // Two hours make 7200 s.
            Assert.Equal(7200, result.TotalDuration_data, 3);
            // The 15 minute break is not scheduled time.
            Assert.Equal(900, result.BreakDuration_data, 3);
            // 7200 s minus the 900 s break leaves 6300 s.
            Assert.Equal(6300, result.ScheduledDuration_data, 3);
            // The idle gap between the cycles, 08:45 to 09:30 less the break, is not expected to
            // count as stop time.
            Assert.Equal(0, result.StopDuration_data, 3);
            Assert.Equal(90, result.ProducedUnits_Scheduled_data, 3);
            Assert.Equal(9, result.ScrappedUnits_Scheduled_data, 3);
            // 6300 s of running time at 50 s per unit.
            Assert.Equal(126, result.OptimalProducedUnits_data, 3);
            Assert.Equal(70, result.LongestMeasuredCycleTime_data, 3);
            Assert.Equal(40, result.ShortestMeasuredCycleTime_data, 3);
        }

        [Fact]
        public void WorkTimeWithoutOptimalCycleTimeHasNoGoalOrMaximumUnits()
        {
            var day = new DateTime(2024, 3, 4);
            RSOEEDataItem.DisableForcedStoppageWhenNoOrder = true;
            RSOEEDataItem.CalculateManualScrapInTime = false;
            var unit = Expando(("ID", Guid.NewGuid()), ("Model", null), ("DisableCycleSignalStopHandling", true));
            // The work time's own production data gives an optimal cycle time of 0, while the
            // producing data's default stays 50 s.
            var workTime = Expando(("ID", Guid.NewGuid()), ("ProductionData", Expando(("OptimalCycleTime", 0.0), ("UnitsPerCycle", 1.0))));
            var data = new PreparedProductionDataItem { ProducingUnit = unit, DefaultOptimalCycleTime = 50, DefaultUnitsPerCycle = 1 };
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(8), IntervalEnd = day.AddHours(10), HasSchedule = true, ScheduleInstances = new List<dynamic>() });
            // The work-time interval covers the same 08:00–10:00 as the schedule and disables
            // cycle-signal stop handling on the interval itself.
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(8), IntervalEnd = day.AddHours(10), HasWorkTime = true, DisableCycleSignalStopHandling = true, WorkTimes = { workTime } });
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(9), IntervalEnd = day.AddHours(9.25), HasBreak = true });

            var result = new OEEAsynchronCalculator(data).Calculate(new List<PreparedIntervalDataItem> { Item(8, 10) });

            // The work time's entry is made in the first period and added to in the later ones.
            var figures = result.WorkTimes[workTime.ID];
            // The per-work-time scheduled duration equals the overall one: 7200 s minus the 900 s
            // break.
            Assert.Equal(6300, figures.ScheduledDuration_data, 3);
            // Goal and maximum are expected to stay 0, so the 50 s default does not stand in for
            // the work time's 0.
            Assert.Equal(0, figures.ProducedUnitsGoalValue_data);
            Assert.Equal(0, figures.ProducedUnitsMaxValue_data);
        }

        [Fact]
        public void OverlappingWorkTimeWithUnsetThresholdsKeepsTheOtherWorkTimesValues()
        {
            var day = new DateTime(2024, 3, 4);
            // No producing unit or defaults are set, because only the generator's segments are
            // examined.
            var data = new PreparedProductionDataItem();
            // The first work time sets all three thresholds; the second covers the same span and
            // leaves them unset.
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(8), IntervalEnd = day.AddHours(10), HasWorkTime = true, LongestCycleTime = 70, ProductionStopThreshold = 120, OptimalCycleTime = 50 });
            data.PreparedCalculationIntervals.Add(new PreparedIntervalDataItem { IntervalStart = day.AddHours(8), IntervalEnd = day.AddHours(10), HasWorkTime = true });

            // Identical spans must give exactly one segment, and Single throws if the generator
            // split them.
            var segment = RSOEEIntervalGenerator.GenerateOEEIntervals(data, day.AddHours(8), day.AddHours(10)).Single();

            // The second work time's unset values must not overwrite the first one's 70, 120 and
            // 50.
            Assert.Equal(70, segment.LongestCycleTime);
            Assert.Equal(120, segment.ProductionStopThreshold);
            Assert.Equal(50, segment.OptimalCycleTime);
        }

        [Fact]
        public void TimeSeriesLogKeepsALateValueOfItsFirstSegmentInTheSegmentsRange()
        {
            // The log is built with 4; in this fact the value added fourth closes the first
            // segment.
            var log = new RSLogService(4);
            // A local-kind start at 08:00, with values keyed by the series name "line1" and one
            // minute apart.
            var start = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Local);
            // The late value at minute 0 is the fourth, so it closes the first segment.
            foreach (var minute in new[] { 1, 2, 3, 0 })
                log.AddValue(start.AddMinutes(minute), minute, "line1");

            // The query for 08:02–08:03 must still find the minute-2 value after the late minute-0
            // value stretched the first segment's range backwards.
            Assert.Contains(2.0, log.GetValues(start.AddMinutes(2), start.AddMinutes(3), "line1").Select(x => x.Value));
        }

        [Fact]
        public void TimeSeriesLogTakesALateValueOlderThanItsStoredSegments()
        {
            var log = new RSLogService(4);
            var start = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Local);
            // Values 1 to 4 fill the first segment, 10 starts another, and 0 arrives after both,
            // older than anything stored.
            foreach (var minute in new[] { 1, 2, 3, 4, 10, 0 })
                log.AddValue(start.AddMinutes(minute), minute, "line1");

            // The query for 08:00–08:02 expects 0, 1 and 2 in time order. That shows the late
            // value lands before the stored ones and both bounds are inclusive.
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, log.GetValues(start, start.AddMinutes(2), "line1").Select(x => x.Value));
        }
    }
}
