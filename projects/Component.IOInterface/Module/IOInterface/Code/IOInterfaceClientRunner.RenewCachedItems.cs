/*
 * Decides, for one producing unit on each input trigger, whether its cached data is stale, and
 * refreshes that data. It compares the work times and shifts that intersect the trigger window
 * with the cached lists. When the work times change, it re-derives the cycle-time and setup-cycle
 * limits. It also checks whether the last cached cycle lies in a different hour than the trigger,
 * and matches the ongoing-stop cache to the stop found now. The returned flag is true when any of
 * these checks finds a difference.
 */
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private bool RenewCachedItems(dynamic producingUnit, IOInterfaceInputTriggerEventArgs eventArgs)
        {
            // Each check below can set this flag, and none returns early, so every cache is
            // brought up to date on every call.
            bool refreshFuncs = false;
            List<dynamic> workTimesIntersectingLastTrigger = _environment.Model.ReportModel.PreparedWorkTimes.GetIntersectingIntervals(eventArgs.timeStamp, eventArgs.LastTimeStamp, producingUnit.ID);
            List<dynamic> cachedValue = workTimesCache.GetItem(producingUnit.ID);
            if (!AreListsEqual(workTimesIntersectingLastTrigger, cachedValue))
            {
                refreshFuncs = true;
                workTimesCache.AddItem(producingUnit.ID, workTimesIntersectingLastTrigger);

                if (workTimesIntersectingLastTrigger.Count > 0)
                {
                    // OrderBy followed by FirstOrDefault picks the smallest value among the
                    // intersecting work times: longest cycle times of 40 and 30 give 30. The two
                    // lines after this one do the same for their values.
                    longestCycleTimeCache.AddItem(producingUnit.ID, workTimesIntersectingLastTrigger.Select(x => x.ProductionData.LongestCycleTime).OrderBy(x => x).FirstOrDefault());
                    shortestCycleTimeCache.AddItem(producingUnit.ID, workTimesIntersectingLastTrigger.Select(x => x.ProductionData.ShortestCycleTime).OrderBy(x => x).FirstOrDefault());
                    setupCyclesCache.AddItem(producingUnit.ID, workTimesIntersectingLastTrigger.Select(x => x.ProductionData.SetupCycles).OrderBy(x => x).FirstOrDefault());
                }
                else
                {
                    // With no intersecting work time, the unit's defaults fill the caches, so the
                    // stop check further down still has a longest cycle time to compare against.
                    longestCycleTimeCache.AddItem(producingUnit.ID, producingUnit.DefaultLongestCycleTime);
                    shortestCycleTimeCache.AddItem(producingUnit.ID, producingUnit.DefaultShortestCycleTime);
                    setupCyclesCache.AddItem(producingUnit.ID, producingUnit.DefaultSetupCycles);
                }

                _environment.Log.Information("Ongoing worktime changed,  " + producingUnit.Caption);
                _environment.Log.Information("Longest cycletime is " + longestCycleTimeCache.GetItem(producingUnit.ID).ToString() + ",  " + producingUnit.Caption);
                _environment.Log.Information("Setup cycles is now " + setupCyclesCache.GetItem(producingUnit.ID).ToString() + ",  " + producingUnit.Caption);
            }

            List<dynamic> shiftsIntersectingLastTrigger = _environment.Model.ReportModel.PreparedShifts.GetIntersectingIntervals(eventArgs.timeStamp, eventArgs.LastTimeStamp, producingUnit.ID);
            List<dynamic> cachedShiftValue = shiftsCache.GetItem(producingUnit.ID);
            if (!AreListsEqual(shiftsIntersectingLastTrigger, cachedShiftValue))
            {
                refreshFuncs = true;
                shiftsCache.AddItem(producingUnit.ID, shiftsIntersectingLastTrigger);
            }

            // The unit's cycle collection is searched only on the first call for a unit. Later
            // calls reuse the cached newest cycle by TimeStamp, which is null if the unit has no
            // cycles.
            if (!lastCycleObjectCache.ContainsKey(producingUnit.ID))
            {
                lastCycleObjectCache.AddItem(producingUnit.ID, ((RSReferenceCollectionBase)producingUnit.ProducingUnitCycles).OrderByDescending(x => ((dynamic)x).TimeStamp).ToList().FirstOrDefault());
            }
            var lastCycle = lastCycleObjectCache.GetItem(producingUnit.ID);
            // Only the hour is compared. A cycle at 09:59 and a trigger at 10:00 force a refresh,
            // but the same hour on different days does not.
            if (lastCycle != null && lastCycle.TimeStamp.Hour != eventArgs.timeStamp.Hour)
            {
                refreshFuncs = true;
            }

            RSStopItem currentStop = null;
            var preparedStop = ((List<dynamic>)_environment.Model.ReportModel.PreparedStops.GetIntersectingIntervals(eventArgs.timeStamp, eventArgs.LastTimeStamp, producingUnit.ID)).FirstOrDefault();
            // A prepared stop that already has an end is treated as finished, so only an
            // open-ended one counts as ongoing.
            if (preparedStop != null && preparedStop.IntervalEnd != null)
            {
                preparedStop = null;
            }
            double cycleTimeFromLastPackage = CalculateCycleTimeFromLastPackage(producingUnit, eventArgs);
            // The stop lookup runs if an open prepared stop exists, or a stop is already cached,
            // or cycle-signal handling is enabled and the time since the last package has reached
            // the cached longest cycle time, for example 45 >= 40.
            if (preparedStop != null || ongoingCategorizedStop.ContainsKey(producingUnit.ID) || (!producingUnit.DisableCycleSignalStopHandling && cycleTimeFromLastPackage >= longestCycleTimeCache.GetItem(producingUnit.ID)))
            {
                currentStop = ((List<RSStopItem>)RSStopItem.GetRSStopItemsInIntervalList(producingUnit, RSDateTime.Now.AddHours(-10), eventArgs.timeStamp, 1, false, false, false, false)).FirstOrDefault();
            }

            RSStopItem cachedStop = ongoingCategorizedStop.ContainsKey(producingUnit.ID) ? ongoingCategorizedStop.GetItem(producingUnit.ID) : null;
            // The cache changes when a stop appears or disappears, or when it is replaced by a
            // stop with a different start. A stop with the same start counts as the same stop.
            if ((currentStop == null && cachedStop != null) || (currentStop != null && cachedStop == null) || (currentStop != null && cachedStop != null && currentStop.IntervalStart != cachedStop.IntervalStart))
            {
                refreshFuncs = true;
                if (currentStop == null)
                {
                    ongoingCategorizedStop.RemoveItem(producingUnit.ID);
                }
                else
                {
                    ongoingCategorizedStop.AddItem(producingUnit.ID, currentStop);

                }
                _environment.Log.Information("Ongoing stop changed, " + producingUnit.Caption);

                // The stop is read back from the cache after the update, so the logged start is
                // the one later calls will compare against.
                var ongoingStop = ongoingCategorizedStop.GetItem(producingUnit.ID);
                if (ongoingStop == null)
                {
                    _environment.Log.Information("No stop is ongoing,  " + producingUnit.Caption);
                }
                else
                {
                    _environment.Log.Information("Stop is ongoing and started " + ongoingStop.IntervalStart + ",  " + producingUnit.Caption);
                }
            }

            return refreshFuncs;
        }
    }
}
