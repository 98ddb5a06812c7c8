/*
 * Turns loosely typed stop records into compact stop entries on the package, skipping records that
 * are already compressed or lack a producing unit or start time, and sends very long stops on for
 * a check against earlier packages.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        public void AddStops(List<object> data)
        {
            // Creating the list only when missing lets repeated calls add to the same list instead
            // of replacing it.
            if (Stops == null)
            {
                Stops = new List<CompressedStop>();
            }

            // Members are bound at run time, so an item without these properties throws.
            foreach (dynamic dataPoint in data)
            {
                if (!typeof(CompressedBase).IsAssignableFrom(dataPoint.GetType())
                    && dataPoint.ProducingUnit != null
                    && dataPoint.IntervalStart != null)
                {
                    CompressedStop stop = new CompressedStop()
                    {
                        ID = dataPoint.ID,
                        ProducingUnitID = dataPoint.ProducingUnit.ID,
                        IntervalStart = dataPoint.IntervalStart,
                        IntervalEnd = dataPoint.IntervalEnd,
                        Comment = dataPoint.Comment,
                        StationID = dataPoint.Station != null
                                ? dataPoint.Station.ID
                                : Guid.Empty,
                        StopReasonID = dataPoint.StopReason != null
                            ? dataPoint.StopReason.ID
                            : null,
                    };

                    Stops.Add(stop);

                    // Only closed intervals longer than ten days (10.5 qualifies, exactly 10 does
                    // not) are checked, after the stop has already been added.
                    if (dataPoint.IntervalEnd != null && ((DateTime)dataPoint.IntervalEnd - dataPoint.IntervalStart).TotalDays > 10)
                        VerifyIntervalInPreviousPackages(dataPoint, false);
                }
            }
        }
    }
}
