using System;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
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
    }
}
