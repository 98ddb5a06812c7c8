using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.DataProxy.Helpers
{
    internal static class IntervalHelper
    {
        public static List<ProductionDataInterval> StitchIntervals(List<ProductionDataInterval> Intervals)
        {
            var groupedProdDataList = Intervals.GroupBy(i => i.ProducingUnit).Select(g => g).ToList();
            var resultIntervals = new List<ProductionDataInterval>();

            foreach (var group in groupedProdDataList)
            {
                // Sort the list by intervalstart, items with the same start keep the latest intervalend first
                var orderedByIntervalStartDesc = group.OrderByDescending(x => x.IntervalEnd).OrderBy(x => x.IntervalStart).ToList();
                DateTime intervalStart = orderedByIntervalStartDesc[0].IntervalStart;
                DateTime? intervalEnd = orderedByIntervalStartDesc[0].IntervalEnd;
                object producingUnit = orderedByIntervalStartDesc[0].ProducingUnit;

                for (int i = 0; i < orderedByIntervalStartDesc.Count; i++)
                {
                    // If it´s the first item in the list, continue
                    if (i == 0)
                    {
                        intervalStart = orderedByIntervalStartDesc[i].IntervalStart;
                        intervalEnd = orderedByIntervalStartDesc[i].IntervalEnd;

                        // If only one item it's not stitched and we need to add it here
                        if (i + 1 == orderedByIntervalStartDesc.Count)
                        {
                            resultIntervals.Add(new ProductionDataInterval() { ProducingUnit = producingUnit, IntervalStart = intervalStart, IntervalEnd = intervalEnd });
                        }
                        continue;
                    }

                    // If the current item´s intervalend is before next item´s intervalstart we can´t stitch it to the previous, so we add it to the resultlist
                    if (intervalEnd != null && intervalEnd < orderedByIntervalStartDesc[i].IntervalStart)
                    {
                        resultIntervals.Add(new ProductionDataInterval() { ProducingUnit = producingUnit, IntervalStart = intervalStart, IntervalEnd = intervalEnd });
                        intervalStart = orderedByIntervalStartDesc[i].IntervalStart;
                        intervalEnd = orderedByIntervalStartDesc[i].IntervalEnd;
                    }
                    // If the current items intervalend is later than the previous one we update the interval
                    else if (intervalEnd != null && intervalEnd < orderedByIntervalStartDesc[i].IntervalEnd)
                        intervalEnd = orderedByIntervalStartDesc[i].IntervalEnd;

                    // If last item we need to add the interval to the resultlist
                    if (i + 1 == orderedByIntervalStartDesc.Count)
                    {
                        resultIntervals.Add(new ProductionDataInterval() { ProducingUnit = producingUnit, IntervalStart = intervalStart, IntervalEnd = intervalEnd });
                    }
                }
            }

            return resultIntervals;
        }
    }
}
