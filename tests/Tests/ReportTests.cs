/*
 * Tests call SpeedLossCalculator.GetSpeedLossInPeriod on a producing unit with a 4-hour interval,
 * a 600 minimum machine time and a threshold of 10. The unit's mocked data model creates
 * SpeedLossBlock items whose OEE figures are looked up by the block's start hour. The tests cover
 * several cases: which blocks are kept, including or leaving out blocks already categorized,
 * cutting a last partial block, and grid alignment after a categorized block that ends mid-hour.
 * Results come newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.Reports.Service;
using Moq;
using Xunit;

namespace Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Per the expectations, production time is compared with the minimum machine time and
        /// performance loss with the threshold.
        /// </summary>
        public class Oee
        {
            public double ProductionTimeDuration_data { get; set; }
            public double PerformanceLoss_data { get; set; }
        }

        public class SpeedLossBlock : RSProxyItem
        {
            public Func<DateTime, Oee> OeeOf;
            public object ProducingUnit { get; set; }
            public DateTime? IntervalStart { get; set; }
            public DateTime? IntervalEnd { get; set; }
            /// <summary>
            /// OEE is worked out on every read by passing IntervalStart to OeeOf, so the block's
            /// start hour picks its figures.
            /// </summary>
            public Oee OEE { get { return OeeOf(IntervalStart.Value); } }
        }

        public class ProducingUnit : RSProxyItem
        {
            public List<object> CategorizedSpeedLosses { get; set; } = new List<object>();
            public int SpeedLossInterval { get; set; }
            public double SpeedLossMinimumMachineTime { get; set; }
            public double SpeedLossThreshold { get; set; }
        }

        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        private static ProducingUnit Unit(Dictionary<int, Oee> oeeByHour)
        {
            // The interval is 4 * 3600 = 14400, so blocks lie on a 4-hour grid.
            var unit = new ProducingUnit { SpeedLossInterval = 4 * 3600, SpeedLossMinimumMachineTime = 600, SpeedLossThreshold = 10 };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.CreateNew(new Guid("f63743d5-590c-4bca-a8d3-416bf0df730d")))
                 .Returns(() => new SpeedLossBlock { OeeOf = start => oeeByHour[start.Hour] });
            unit.Model = model.Object;
            return unit;
        }

        [Fact]
        public void SpeedLossCalculatorSplitsThePeriodIntoBlocksAndKeepsThoseOverTheLimits()
        {
            // 04:00 has a loss of 5, under 10, and is dropped. 12:00 has 7200 and 20 and is kept.
            // 16:00 has 300, under 600, and is dropped.
            var unit = Unit(new Dictionary<int, Oee>
            {
                [4] = new Oee { ProductionTimeDuration_data = 3600, PerformanceLoss_data = 5 },
                [12] = new Oee { ProductionTimeDuration_data = 7200, PerformanceLoss_data = 20 },
                [16] = new Oee { ProductionTimeDuration_data = 300, PerformanceLoss_data = 50 },
            });
            // The categorized block is expected back as the same instance, in place of a computed
            // 08:00 block.
            var categorized = new SpeedLossBlock { IntervalStart = Day.AddHours(8), IntervalEnd = Day.AddHours(12) };
            unit.CategorizedSpeedLosses.Add(categorized);

            // The grid reaches back to 04:00, before the 06:00 start of the period.
            var losses = SpeedLossCalculator.GetSpeedLossInPeriod(unit, Day.AddHours(6), Day.AddHours(20)).Cast<SpeedLossBlock>().ToList();

            // Blocks start on the 4-hour grid (04:00, the categorized 08:00, 12:00, 16:00); 04:00 is
            // below the loss threshold and 16:00 below the machine time, the newest comes first.
            Assert.Equal(new[] { 12, 8 }, losses.Select(x => x.IntervalStart.Value.Hour));
            Assert.Same(categorized, losses[1]);
            // The 12:00 block ends one interval later, at 16:00.
            Assert.Equal(Day.AddHours(16), losses[0].IntervalEnd);
            Assert.Same(unit, losses[0].ProducingUnit);

            // With onlyNotCategorized set, only the computed 12:00 block remains.
            var uncategorized = SpeedLossCalculator.GetSpeedLossInPeriod(unit, Day.AddHours(6), Day.AddHours(20), onlyNotCategorized: true);
            Assert.Equal(new[] { 12 }, uncategorized.Cast<SpeedLossBlock>().Select(x => x.IntervalStart.Value.Hour));
        }

        [Fact]
        public void SpeedLossCalculatorCutsTheLastBlockAtTheEndOnlyWhenPartialBlocksAreAllowed()
        {
            var oee = new Oee { ProductionTimeDuration_data = 3600, PerformanceLoss_data = 20 };
            var unit = Unit(new Dictionary<int, Oee> { [0] = oee, [4] = oee });

            // Over 00:00–06:00, block 00:00–04:00 fits; block 04:00–08:00 runs past 06:00 and is
            // dropped.
            var whole = SpeedLossCalculator.GetSpeedLossInPeriod(unit, Day, Day.AddHours(6)).Cast<SpeedLossBlock>();
            var partial = SpeedLossCalculator.GetSpeedLossInPeriod(unit, Day, Day.AddHours(6), allowPartial: true).Cast<SpeedLossBlock>().ToList();

            Assert.Equal(new[] { 0 }, whole.Select(x => x.IntervalStart.Value.Hour));
            // With partial blocks allowed, the 04:00 block is cut at 06:00 and listed first as the
            // newest.
            Assert.Equal(new[] { Day.AddHours(6), Day.AddHours(4) }, partial.Select(x => x.IntervalEnd.Value));
        }

        [Fact]
        public void SpeedLossCalculatorStartsTheBlocksAfterACategorizedBlockEndingMidHourOnTheGrid()
        {
            var oee = new Oee { ProductionTimeDuration_data = 3600, PerformanceLoss_data = 20 };
            var unit = Unit(new Dictionary<int, Oee> { [4] = oee, [12] = oee, [16] = oee });
            // This categorized block ends at 10:30, off the 4-hour grid.
            unit.CategorizedSpeedLosses.Add(new SpeedLossBlock { IntervalStart = Day.AddHours(8), IntervalEnd = Day.AddHours(10.5) });

            var losses = SpeedLossCalculator.GetSpeedLossInPeriod(unit, Day.AddHours(6), Day.AddHours(20), onlyNotCategorized: true).Cast<SpeedLossBlock>();

            // After the block ending 10:30 the next ones start at the 4-hour grid's 12:00 and 16:00.
            Assert.Equal(new[] { Day.AddHours(16), Day.AddHours(12), Day.AddHours(4) }, losses.Select(x => x.IntervalStart.Value));
        }
    }
}
