using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Helper class that centralizes the logic of data package divisions, it calculates the package divisions.
    /// </summary>
    public partial class DataPackagingService
    {

        /// <summary>
        /// Queries to check if there are data intervals to be calculated.
        /// </summary>
        /// <param name="producingUnit">The producing unit that will be queried.</param>
        /// <returns>List of DataPackages with the data intervals.</returns>
        public List<DataPackage> GetIntervalsToCalculate(IRSProxyItem producingUnit)
        {
            var result = new List<DataPackage>();
            var start = GetFirstDataPoint(producingUnit);
            // DayOfWeek counts Sunday as 0, so a Sunday start moves forward one day to the
            // following Monday. A Wednesday (3) moves back 2 days to Monday.
            start = start.AddDays(-(int) start.DayOfWeek + 1); //align the start to Monday
            DateTime compressionLimit = DateTime.Now.AddDays(-GetCompressionSettings().CompressDataOlderThan).Date;

            // Only whole packages ending strictly before the compression limit are produced. A
            // trailing partial package is left for a later run.
            while (start.AddDays(packageSize) < compressionLimit)
            {
                var end = start.AddDays(packageSize);
                if (VerifyIntervalNeedsCalculation(producingUnit, start, end))
                    result.Add(new DataPackage(producingUnit.ID, start, end));
                
                // Packages are contiguous: each end becomes the next start, with no gaps or
                // overlaps.
                start = end;
            }
            return result;
        }

        /// <summary>
        /// Returns the first data point for the current producing unit.
        /// </summary>
        /// <param name="producingUnit">The producing unit that will be queried.</param>
        /// <returns>The date of the first data point.</returns>
        public DateTime GetFirstDataPoint(IRSProxyItem producingUnit)
        {
            // With no complete shift, start is now, so the loop usually yields no packages.
            var defaultDate = DateTime.Now;
            var firstShift = ((RSReferenceCollectionBase)((dynamic)producingUnit).Shifts)
                .OrderBy(x => ((dynamic)x).IntervalStart)
                .FirstOrDefault(x => ((dynamic)x).IntervalStart != null && ((dynamic)x).IntervalEnd != null);
            return firstShift != null ? (DateTime)((dynamic)firstShift).IntervalStart.Date : defaultDate;
        }
    }
}
