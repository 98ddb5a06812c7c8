/*
 * Computes how many units were produced inside a time interval for the OEE calculation, as a map
 * from production unit ID to station ID to unit count. When schedule instances carry compressed
 * cycle data, each schedule's cycles are unpacked and summed into one total. Otherwise prepared
 * cycle records from ProductionData are grouped by production unit and station. In both paths a
 * cycle lying fully inside the interval counts its whole amount, while a cycle crossing a boundary
 * counts only its overlapping share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using ProtoBuf;
using static System.String;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        private Dictionary<Guid, Dictionary<Guid, double>> ProducedUnitsInInterval(DateTime intervalStart, DateTime intervalEnd, PreparedIntervalDataItem interval)
        {
            // Whether schedule instances expose a CycleData property is probed once on the first
            // instance and cached in the two flags, so later calls skip the reflection check; an
            // interval without schedules leaves the probe for a later call.
            if (!hasCompressedCalculated && interval.ScheduleInstances.Count > 0)
            {
                hasCompressed = TypeHelper.PropertyExists(interval.ScheduleInstances.FirstOrDefault(), "CycleData");
                hasCompressedCalculated = true;
            }

            var result = new Dictionary<Guid, Dictionary<Guid, double>>();
            // The compressed path needs at least one schedule with non-empty CycleData; otherwise
            // the prepared cycles are used.
            if (hasCompressed && interval.ScheduleInstances.Any(x => x.CycleData != ""))
            {
                var total = 0d;
                foreach (dynamic schedule in interval.ScheduleInstances)
                {
                    try
                    {
                        CycleObject[] cycleObjects = GetCyclesFromSchedule(schedule);

                        for (var i = 0; i < cycleObjects.Length; i++)
                        {
                            // Skips a cycle whose successor also starts before the interval,
                            // because its derived end would then fall before intervalStart.
                            if (i != cycleObjects.Length - 1 && cycleObjects[i].IntervalStart < intervalStart &&
                                cycleObjects[i + 1].IntervalStart < intervalStart)
                                continue;
                            // The break treats the cycles as ordered by start: once one starts
                            // after intervalEnd, none of the rest can overlap.
                            if (cycleObjects[i].IntervalStart > intervalEnd)
                            {
                                break;
                            }

                            // A compressed cycle only has a start, so its end is one second before
                            // the next cycle starts, and the last one runs to the schedule's end;
                            // starts of 08:00:00 and 08:05:00 give the first an end of 08:04:59.
                            if (i == cycleObjects.Length - 1)
                                cycleObjects[i].IntervalEnd = schedule.IntervalEnd;
                            else
                                cycleObjects[i].IntervalEnd = cycleObjects[i + 1].IntervalStart.AddSeconds(-1);
                            if (cycleObjects[i].IntervalStart < intervalStart || cycleObjects[i].IntervalEnd > intervalEnd)
                            {
                                total += extractIntersectingProducedUnits(cycleObjects[i], intervalStart, intervalEnd);
                            }
                            else
                            {
                                total += cycleObjects[i].Amount;

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // On a failure the schedule's raw data is logged, then cleared and saved,
                        // and the loop moves on to the next schedule; amounts already added from
                        // this schedule stay in the total.
                        Environment.Current.Log.UnhandledException(
                                "Error while parsing stops on schedule ID " + schedule.ID.ToString() + " ProductionStopData=" +
                                schedule.ProductionStopData + " CycleData=" + schedule.CycleData, e, "RSStopItem extract compressed stops");
                        schedule.ProductionStopData = "";
                        schedule.CycleData = "";
                        Environment.Current.Model.Save(schedule);
                    }
                }

                // A zero total leaves the result empty; compressed data has no unit or station, so
                // the total sits under empty GUID keys at both levels.
                if (total > 0)
                {
                    var producedUnits = new Dictionary<Guid, double>();
                    producedUnits.Add(Guid.Empty, total);
                    result.Add(Guid.Empty, producedUnits);
                }
            }
            else
            {
                foreach (var prodUnitGroup in ProductionData.PreparedCycles.GetDataInInterval(intervalStart, intervalEnd).Cast<PreparedCycleDataItem>().ToList().GroupBy(c => c.ProductionUnit).Select(g => g).ToList())
                {
                    // Cycles without a production unit are collected under the empty GUID;
                    // stations without an ID are handled the same way below.
                    Guid prodUnitId = new Guid();
                    if (prodUnitGroup.FirstOrDefault().ProductionUnit != null)
                    {
                        prodUnitId = prodUnitGroup.FirstOrDefault().ProductionUnit.ID;
                    }
                    var stationProducedUnits = new Dictionary<Guid, double>();
                    foreach (var station in
                        prodUnitGroup.GroupBy(c => c.Station)
                            .Select(g => g)
                            .ToList())
                    {
                        Guid stationId = new Guid();
                        if (station.FirstOrDefault().Station != null) stationId = station.FirstOrDefault().Station.ID;
                        // Cycles reaching past either boundary are prorated in the loop below; the
                        // rest lie fully inside and count their whole Amount.
                        var producedUnits = station.Where(x => x.IntervalStart < intervalStart || x.IntervalEnd > intervalEnd).ToList();
                        double calculatedProducedUnits = station.Except(producedUnits).Sum(x => x.Amount);
                        foreach (var cycle in producedUnits)
                        {
                            if (cycle.IntervalEnd > intervalStart && cycle.IntervalStart < intervalEnd && cycle.Amount > 0)
                            {
                                var checkForSubInterval = false;
                                // Units are assumed evenly spaced over the cycle, divider being
                                // seconds per unit; a cycle from 10:00:00 to 10:00:09 with Amount
                                // 10 gives 9 / 9 = 1 second.
                                var cycleDuration = (cycle.IntervalEnd - cycle.IntervalStart).TotalSeconds;
                                var divider = 0.000000001;
                                if (cycleDuration > 1)
                                {
                                    divider = cycleDuration / (cycle.Amount - 1);
                                }

                                if (divider == 0) divider = 0.000000001;

                                double subtractableCycles = 0;
                                // Each second outside the interval removes units, rounded up; with
                                // the example above and intervalStart at 10:00:03, Ceiling(3 / 1)
                                // = 3 units are dropped, leaving 7.
                                if (cycle.IntervalStart < intervalStart)
                                {
                                    var difference = (intervalStart - cycle.IntervalStart).TotalSeconds;
                                    subtractableCycles += Math.Ceiling(difference / divider);
                                }
                                else
                                {
                                    checkForSubInterval = true;
                                }

                                // The flag records that at least one cycle end lies inside the
                                // interval.
                                if (cycle.IntervalEnd > intervalEnd)
                                {
                                    var difference = (cycle.IntervalEnd - intervalEnd).TotalSeconds;
                                    subtractableCycles += Math.Ceiling(difference / divider);
                                }
                                else
                                {
                                    checkForSubInterval = true;
                                }

                                var result1 = cycle.Amount - subtractableCycles;
                                if (result1 > 0)
                                {
                                    calculatedProducedUnits += result1;
                                }
                                else
                                {
                                    // When trimming leaves nothing but one end of the cycle still
                                    // lies within the interval, one unit is counted so the overlap
                                    // is not lost.
                                    if (checkForSubInterval)
                                    {
                                        calculatedProducedUnits += 1;
                                    }
                                }
                            }
                        }

                        stationProducedUnits.Add(stationId, calculatedProducedUnits);
                    }

                    result.Add(prodUnitId, stationProducedUnits);
                }
            }

            return result;
        }
    }
}
