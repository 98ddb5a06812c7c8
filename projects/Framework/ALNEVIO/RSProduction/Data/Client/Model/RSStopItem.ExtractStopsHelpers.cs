using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ALNEVIO.RSProduction.Data.Client.Model {
    #region RSStopItem

    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem> {

        #region Methods (4)

        /// <summary>
        /// Adds the stop to list, returns true if enough stops are in the list.
        /// </summary>
        /// <param name="returnList">The return list.</param>
        /// <param name="stop">The stop.</param>
        /// <param name="amount">The amount of stops to return, 0 is all.</param>
        /// <param name="onlyNoCategory">if set to <c>true</c> [only no category].</param>
        /// <param name="onlyProductionStop">if set to <c>true</c> [only production stop].</param>
        /// <param name="onlyScheduled">if set to <c>true</c> [only scheduled].</param>
        /// <param name="onlyVisibleStops">if set to <c>true</c> [only visible stops].</param>
        /// <returns></returns>
        private static bool AddStopToList(List<RSStopItem> returnList, RSStopItem stop, int amount, bool onlyNoCategory, bool onlyProductionStop, bool onlyScheduled, bool onlyVisibleStops) {
            // early stop , if enough items are in the list
            if (amount != 0 && returnList.Count >= amount) {
                return true;
            }
            //invalid item, just keep going..
            if (stop == null || stop.Duration <= 0) {
                return false;
            }
            // Passes only stops that have no category.
            if (onlyNoCategory && stop.Category != null) {
                return false;
            }

            if (onlyScheduled && !stop.IsScheduled) {
                return false;
            }

            // Stops shorter than their own display threshold are hidden and left out.
            if (onlyVisibleStops && stop.Duration < stop.ShortestStopToDisplay) {
                return false;
            }
            // Stops shorter than their production-stop threshold do not count as production stops.
            if (onlyProductionStop && stop.Duration < stop.ProductionStopThreshold) {
                return false;
            }
            //The item made it this far. It is now added to the return list.
            returnList.Add(stop);

            // Reports true only when a limit is set and this add reached it, so with amount 0 the
            // caller never stops early.
            return amount != 0 && returnList.Count >= amount;
        }

        private static CompressedStop[] GetCompressedStopsFromShift(dynamic producingUnit, dynamic schedule) {
            // Compressed stops are built once per schedule ID and shared through the cache; later
            // calls return the cached array even if the schedule's stop data has changed since.
            if (!compressedStopCache.ContainsKey(schedule.ID)) {
                // One compressed stop is made per ';'-separated entry, so an empty string still
                // gives one entry.
                var serializedStops = schedule.ProductionStopData.Split(';');
                CompressedStop[] stops = new CompressedStop[serializedStops.Length];
                for (int i = 0; i < stops.Length; i++) {
                    stops[i] = new CompressedStop(producingUnit, serializedStops[i], schedule.IntervalStart);
                }
                compressedStopCache.AddItem(schedule.ID, stops);
            }
            return compressedStopCache.GetItem(schedule.ID);
        }

        private static void GetCyclesForExtractStops(PreparedProductionDataItem productionData,
                                                    PreparedIntervalDataItem interval,
                                                    DateTime correctedIntervalEnd,
                                                out List<PreparedCycleDataItem> cyclesInInterval,
                                                 out List<PreparedCycleDataItem> cyclesBeforeInterval,
                                                out PreparedCycleDataItem firstCycleAfterInterval) {

            //get all pallets that might overlap, or be in, our interval + buffer (pallets are sometimes less than a second)
            DateTime bufferIntervalStart = interval.IntervalStart.AddSeconds(-interval.LongestCycleTime);
            // The end is the later of the interval end and the corrected end, plus one day, so
            // stops that run past the interval can still find the cycle that closes them.
            DateTime bufferIntervalEnd = (interval.IntervalEnd > correctedIntervalEnd ? interval.IntervalEnd : correctedIntervalEnd).AddDays(1); //extend one day for finc stops
            List<PreparedCycleDataItem> cyclesFromDataSource =
                productionData.PreparedCycles.GetDataInInterval(bufferIntervalStart, bufferIntervalEnd)
                .OfType<PreparedCycleDataItem>()
                .Where(x => !x.DisableStopHandling).ToList();

            cyclesBeforeInterval = new List<PreparedCycleDataItem>();
            cyclesInInterval = new List<PreparedCycleDataItem>();

            firstCycleAfterInterval = null;
            foreach (var cycle in cyclesFromDataSource) {
                //Lets collect those before interval..
                if (cycle.IntervalEnd <= interval.IntervalStart) {
                    cyclesBeforeInterval.Add(cycle);
                }
                //and the ones inside interval..
                else if (cycle.IntervalStart < interval.IntervalEnd) { //Starts before intervalEnd..
                    // A cycle that ends before the interval start is already counted as before the
                    // interval, so this branch holds only cycles that overlap the interval.
                    cyclesInInterval.Add(cycle);
                }
                // or after interval
                if (cycle.IntervalStart >= correctedIntervalEnd) {
                    // Keeps the earliest starting cycle at or after the corrected end, whatever
                    // order the data source returns them in.
                    if (firstCycleAfterInterval == null || cycle.IntervalStart < firstCycleAfterInterval.IntervalStart) {
                        firstCycleAfterInterval = cycle;
                    }
                }
            }
            //order descending, last cycle first
            cyclesInInterval.Sort((a, b) => b.IntervalEnd.CompareTo(a.IntervalEnd));
            // Both lists come out newest first, sorted by end time, so index 0 is the cycle
            // closest to the interval end.
            cyclesBeforeInterval.Sort((a, b) => b.IntervalEnd.CompareTo(a.IntervalEnd));
        }

        private static bool GetNoScheduleStopReasonFieldExists(dynamic producingUnit) {
            // The result is cached in static fields after the first call, so every later call gets
            // the answer for the first producing unit's type, whatever unit is passed.
            if (!noScheduleStopReasonExistsFieldIsCached) {
                Type producingUnitType = (Type)producingUnit.GetType();
                // Only a public instance property named NoScheduleStopReason is found here; a
                // field of that name is not.
                PropertyInfo producingUnitProperty = producingUnitType.GetProperty("NoScheduleStopReason");
                if (producingUnitProperty != null) {
                    noScheduleStopReasonFieldExistsCache = true;
                } else {
                    noScheduleStopReasonFieldExistsCache = false;
                }
                noScheduleStopReasonExistsFieldIsCached = true;
            }
            return noScheduleStopReasonFieldExistsCache;
        }

        #endregion Methods
    }

    #endregion RSStopItem
}
