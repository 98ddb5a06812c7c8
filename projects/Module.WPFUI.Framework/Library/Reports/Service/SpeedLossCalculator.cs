/*
 * Builds the list of speed-loss intervals for one producing unit over a time range by tiling the
 * range into fixed-hour slots aligned to clock hours. Categorized speed losses that overlap the
 * range are taken from the unit first, sorted by start. A slot that begins inside the current
 * categorized loss is replaced by that loss. Every other slot gets a new record from the unit's
 * model. The result is optionally filtered, sorted newest first and truncated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Reports.Service
{
    public partial class SpeedLossCalculator
    {
        public static List<IRSProxyItem> GetSpeedLossInPeriod(dynamic producingUnit, DateTime intervalStart,
            DateTime intervalEnd, int amount = 0, bool onlyNotCategorized = false, bool onlyOverLimit = true,
            bool allowPartial = false)
        {
            var output = new List<IRSProxyItem>();

            var pls =
                (producingUnit.CategorizedSpeedLosses as IEnumerable<dynamic>).Where(
                        x => x.IntervalStart != null && x.IntervalEnd != null && x.IntervalStart < intervalEnd &&
                             x.IntervalEnd > intervalStart)
                    .OrderBy(x => x.IntervalStart).ToList();

            // Slot length in whole hours. A value outside 1 to 8 falls back to 4, so an interval
            // of 36000 seconds gives 10 and becomes 4.
            var wholeHourInterval = producingUnit.SpeedLossInterval/3600;

            wholeHourInterval = wholeHourInterval > 0 && wholeHourInterval < 9 ? wholeHourInterval : 4;

            // Hours of the day where a slot may begin. For a 4-hour slot, i steps 0, 4, 8 and so
            // on, giving 0, 4, 8, 12, 16 and 20.
            var startingHours = new List<int>();
            for (int i = 0; i < 24; i++)
            {
                startingHours.Add(i);
                i += ((int) wholeHourInterval) - 1;

            }

            int plIndex = 0;
            var intvlBeg = intervalStart;


            // The range start is truncated to the hour and then moved back to a starting hour.
            // With 4-hour slots, 09:30 becomes 09:00 and then 08:00, so the first slot can begin
            // before intervalStart.
            intvlBeg = new DateTime(intvlBeg.Year, intvlBeg.Month, intvlBeg.Day, intvlBeg.Hour, 0, 0);

            while (!startingHours.Contains(intvlBeg.Hour))
            {
                intvlBeg = intvlBeg.AddHours(-1);
            }

            while (intvlBeg < intervalEnd)
            {
                dynamic pl = null;
                if (pls.Count > plIndex)
                {
                    pl = pls[plIndex];
                }

                // Only the next categorized loss in start order is checked, and only when it
                // covers the slot start. The cursor jumps to its end, rounded up to the hour and
                // then to a starting hour. An end of 10:15 moves to 11:00 and then to 12:00.
                if (pl != null && pl.IntervalStart <= intvlBeg && pl.IntervalEnd > intvlBeg)
                {
                    intvlBeg = pl.IntervalEnd;
                    intvlBeg = new DateTime(intvlBeg.Year, intvlBeg.Month, intvlBeg.Day, intvlBeg.Hour, 0, 0);
                    if (intvlBeg < pl.IntervalEnd)
                    {
                        intvlBeg = intvlBeg.AddHours(1);
                    }
                    while (!startingHours.Contains(intvlBeg.Hour))
                    {
                        intvlBeg = intvlBeg.AddHours(1);
                    }
                    plIndex++;

                    if (!onlyNotCategorized)
                    {
                        output.Add(pl);
                    }
                    continue;
                }

                if (intvlBeg.AddHours(wholeHourInterval) <= intervalEnd)
                {
                    dynamic data = (producingUnit as IRSProxyItem).Model.CreateNew(new Guid("f63743d5-590c-4bca-a8d3-416bf0df730d"));
                    data.ProducingUnit = producingUnit;
                    data.IntervalStart = intvlBeg;
                    data.IntervalEnd = intvlBeg.AddHours(wholeHourInterval);
                    intvlBeg = data.IntervalEnd;

                    // With onlyOverLimit, a slot is kept only if both machine time and performance
                    // loss reach the unit's limits.
                    if (!onlyOverLimit || (data.OEE.ProductionTimeDuration_data >= producingUnit.SpeedLossMinimumMachineTime && data.OEE.PerformanceLoss_data >= producingUnit.SpeedLossThreshold))
                        output.Add(data);
                }
                else
                {
                    // A trailing slot shorter than the slot length ends the loop unless
                    // allowPartial is set. In that case it is clipped to intervalEnd.
                    if (!allowPartial)
                    {
                        break;
                    }

                    dynamic data2 = (producingUnit as IRSProxyItem).Model.CreateNew(new Guid("f63743d5-590c-4bca-a8d3-416bf0df730d"));
                    data2.ProducingUnit = producingUnit;
                    data2.IntervalStart = intvlBeg;
                    data2.IntervalEnd = intervalEnd;
                    intvlBeg = data2.IntervalEnd;

                    if (!onlyOverLimit || (data2.OEE.ProductionTimeDuration_data >=
                                           producingUnit.SpeedLossMinimumMachineTime && data2.OEE.PerformanceLoss_data >=
                                           producingUnit.SpeedLossThreshold))
                        output.Add(data2);
                }
            }

            // Results are ordered by start, newest first. A positive amount keeps only that many.
            if (amount > 0)
            {
                return output.Cast<dynamic>().OrderByDescending(x => x.IntervalStart).Take(amount).Cast<IRSProxyItem>().ToList();
            }

            return output.Cast<dynamic>().OrderByDescending(x => x.IntervalStart).Cast<IRSProxyItem>().ToList();
        }
    }


}
