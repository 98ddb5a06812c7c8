using System;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Model;
using Xunit;

namespace Tests
{
    public class DataProxyTests
    {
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
            var list = new IntervalList<PreparedIntervalDataItem> { evening, morning, noon, instant };
            var day = new DateTime(2024, 3, 4);

            var found = list.GetDataInInterval(day.AddHours(9), day.AddHours(12).AddMilliseconds(500));

            // The zero-length item at 12:00 is found through its one-second span.
            Assert.Equal(new[] { morning, noon, instant }.OrderBy(x => x.IntervalStart), found.OrderBy(x => x.IntervalStart));
            // Items that only touch the period at 14:00 and 18:00 are left out.
            Assert.Empty(list.GetDataInInterval(day.AddHours(14), day.AddHours(18)));
            Assert.Empty(list.GetDataInInterval(day.AddHours(12), day.AddHours(9)));
        }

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
            var list = new SortedIntervalReportList<Stop>();
            list.AddIntervalItem(early, day.AddHours(6), day.AddHours(7), unitA);
            list.AddIntervalItem(ongoing, day.AddHours(9), null, unitA);
            list.AddIntervalItem(other, day.AddHours(6), day.AddHours(8), unitB);

            Assert.Equal(new[] { early }, list.GetIntersectingIntervals(day.AddHours(5), day.AddHours(8), unitA.ID));
            // An open end overlaps every later period.
            Assert.Equal(new[] { ongoing }, list.GetIntersectingIntervals(day.AddDays(3), day.AddDays(4), unitA.ID));
            Assert.Equal(2, list.GetIntersectingIntervals(day.AddHours(6.5), day.AddHours(7.5)).Count);
            Assert.Same(other, list.GetItem(other.ID));

            // Moving an item to a new span replaces its old entry.
            list.AddIntervalItem(early, day.AddHours(12), day.AddHours(13), unitA, true);
            Assert.Empty(list.GetIntersectingIntervals(day.AddHours(5), day.AddHours(8), unitA.ID));

            list.RemoveItem(other);
            Assert.Null(list.GetItem(other.ID));
            Assert.Empty(list.GetIntersectingIntervals(day, day.AddDays(1), unitB.ID));
        }
    }
}
