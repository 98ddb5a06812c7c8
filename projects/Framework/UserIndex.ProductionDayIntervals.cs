/*
 * Clips each shift of a producing unit that overlaps a day window to that window and builds an OEE
 * data item from the resulting intervals. GetOEEForDataHealth depends on GetProductionDayIntervals
 * for the list, and when no interval results it passes a fresh empty list with a false flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using System.Windows;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {
        /// <summary>
        /// Recives day start, day end and producing unit and calculate and return RSOEEDataItem
        /// </summary>
        /// <param name="dayStart">day start</param>
        /// <param name="dayEnd">day end</param>
        /// <param name="producingUnit">producing unit</param>
        /// <returns>RSOEEDataItem</returns>
        public dynamic GetOEEForDataHealth(DateTime dayStart, DateTime dayEnd, dynamic producingUnit)
        {
            dynamic dintervals = GetProductionDayIntervals(dayStart, dayEnd, producingUnit);

            // No overlapping shift means the list is empty, and only this case uses the
            // two-argument overload.
            if (dintervals.Count == 0)
            {
               return RSOEEDataItem.GetRSOEEDataItem(new List<ProductionDataInterval>(), false);
            }

            else
            {
                return RSOEEDataItem.GetRSOEEDataItem(dintervals);
            }

        }

        public List<ProductionDataInterval> GetProductionDayIntervals(DateTime dayStart, DateTime dayEnd, dynamic producingUnit)
        {
            List<ProductionDataInterval> productionDayIntervals = new List<ProductionDataInterval>();
            // The overlap test is strict, so a shift ending exactly at dayStart or starting
            // exactly at dayEnd is skipped. Ordering uses StartTime, not IntervalStart.
            foreach (dynamic shift in (producingUnit.Shifts as IEnumerable<dynamic>).Where(x => x.IntervalStart < dayEnd && x.IntervalEnd > dayStart).OrderBy(x => x.StartTime).ToList())
            {
                // For example, a shift from 22:00 to 06:00 against a day from 00:00 to 24:00 is
                // clamped to 00:00–06:00.
                DateTime IntervalStart = shift.IntervalStart > dayStart ? shift.IntervalStart : dayStart;
                DateTime IntervalEnd = shift.IntervalEnd < dayEnd ? shift.IntervalEnd : dayEnd;

                // This guards against a zero-length interval after clamping.
                if (IntervalStart < IntervalEnd)
                {
                    ProductionDataInterval pdInterval = new ProductionDataInterval();
                    // Every interval references the same producingUnit object that was passed in.
                    pdInterval.ProducingUnit = producingUnit;
                    pdInterval.IntervalStart = IntervalStart;
                    pdInterval.IntervalEnd = IntervalEnd;
                    productionDayIntervals.Add(pdInterval);
                }
            }
            return productionDayIntervals;
        }
    }
}
