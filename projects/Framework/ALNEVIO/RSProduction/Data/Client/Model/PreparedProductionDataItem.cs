/*
 * Builds a prepared production data item for a producing unit over whole days covering the given
 * intervals, then works out production time for each calculation interval that carries manual
 * produced, reworked or scrapped counts. That production time comes from an OEE calculation over
 * the interval. It is cached per work time ID in a static dictionary that is shared by all callers
 * and guarded by lockString. For intervals outside the prepared range the method calls itself with
 * manual calculation turned off, so the recursion goes only one level deep. Two static counters
 * add up seconds spent across all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Helpers;
using Library.DataProxy.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PreparedProductionDataItem
    {
        /// <summary>
        /// Keyed by work time ID, created lazily and touched only inside a lock on lockString;
        /// expired entries stay until the next miss for that ID overwrites them.
        /// </summary>
        private static Dictionary<Guid, WorkTimeCache> workTimeProductionCache;
        

        /// <summary>
        /// The total amount of seconds it took to prepare the data until the Data Item was created and saved
        /// </summary>
        public static double TimeSpentPreparingData { get; set; }

        /// <summary>
        /// The total amound of seconds spent on calculating work times using OEE calculations.
        /// </summary>
        public static double TimeSpentCalculatingWorkTimes { get; set; }
        public double GoalValueOEE { get; set; }

        public bool DisableCycleSignalStopHandling { get; set; }

        public bool PulseProducingUnit { get; set; }

        public double DefaultUnitsPerCycle { get; set; }

        public double DefaultOptimalCycleTime { get; set; }

        public double DefaultLongestCycleTime { get; set; }

        public double DefaultProductionStopThreshold { get; set; }

        public double DefaultShortestStopToDisplay { get; set; }

        public DateTime IntervalStart { get; set; }

        public DateTime IntervalEnd { get; set; }

        public DateTime ExpirationDate { get; set; }

        public Guid ProducingUnitID { get; set; }

        public dynamic ProducingUnit { get; set; }

        /// <summary>
        /// Fills a new item from data packages, cycle data and the report model for the day range
        /// spanning all intervals, then optionally adds manual production data; disableCache is
        /// accepted but not read in this method.
        /// </summary>
        public static PreparedProductionDataItem PrepareDataUsingReportModel(dynamic producingUnit, List<ProductionDataInterval> intervals, IDataModel dataModel, IReportModelCache model,  bool calculateManualProduction = true, bool disableCache = false)
        {
            // Wall-clock time feeds only the timing counters, while RSDateTime.Now drives every
            // data decision below.
            var time = DateTime.Now;
            var now = RSDateTime.Now;
            // The earliest start is cut to midnight, so the range always begins on a whole day.
            var start = intervals.OrderBy(x => x.IntervalStart).FirstOrDefault().IntervalStart.Date;
            // An interval without an end counts as running until now, so an open interval wins the
            // ordering over any interval that has already ended.
            var endInterval = intervals.OrderByDescending(x => (x.IntervalEnd == null ? now : x.IntervalEnd.Value)).FirstOrDefault().IntervalEnd;
            var end = endInterval != null ? endInterval.Value : now;
            // Rounds the end up to the next midnight unless it already is one: an end at 14:30
            // becomes midnight of the following day, while an end of exactly 00:00 stays as it is.
            end = end.Date == end? end.Date: end.AddDays(1).Date;
            Guid id = producingUnit.ID;
            // The expiration is five seconds after now when the range reaches into the future,
            // because such data keeps changing, and one minute when it lies fully in the past.
            var item = new PreparedProductionDataItem
            {
                IntervalStart = start,
                IntervalEnd = end,
                ProducingUnitID = id,
                ExpirationDate = end > now ? now.AddSeconds(5) : now.AddMinutes(1),
                ProducingUnit = producingUnit,
            };
            
            // Loads the data package for the whole day range before AddCycleData and
            // AddDataFromReportModel are given the item with the same start, end and ID.
            dataModel.DataPackagingService.EnsureDataPackageLoaded(producingUnit, start, end);
            AddCycleData(producingUnit, model, start, end, id, item);
            AddDataFromReportModel(model, start, end, id, item);
            // A nested call made during the manual calculation adds its own preparation time to
            // this counter while the outer call is timing work times.
            TimeSpentPreparingData += (DateTime.Now - time).TotalSeconds;

            time = DateTime.Now;
            CalculateManualProductionData(producingUnit, dataModel, model, calculateManualProduction, now, start, end, item);
            TimeSpentCalculatingWorkTimes += (DateTime.Now - time).TotalSeconds;
            // These three values come straight from the producing unit and are set only after the
            // manual calculation has run.
            item.DefaultProductionStopThreshold = producingUnit.DefaultProductionStopThreshold;
            item.DefaultShortestStopToDisplay = producingUnit.DefaultShortestStopToDisplay;
            item.GoalValueOEE = producingUnit.GoalValueOEE;
            return item;

        }

        /// <summary>
        /// Sets WorkTimeProductionTime on each qualifying calculation interval and appends a
        /// WorkTimeManualData record to it, using the cache, the outer item or a nested preparation
        /// as the data source.
        /// </summary>
        private static void CalculateManualProductionData(dynamic producingUnit, IDataModel dataModel, IReportModelCache model, bool calculateManualProduction, DateTime now, DateTime intervalStart, DateTime intervalEnd, PreparedProductionDataItem dataItem)
        {
            // Nested calls pass false here, which stops them from recursing again.
            if (calculateManualProduction)
            {
                // An interval is dropped only when it has zero rework and zero scrap and is also
                // either excluded or without produced units; for example, an excluded interval
                // with 3 scrapped units is still kept.
                var manualData =
                    dataItem.PreparedCalculationIntervals.Where(
                        x =>
                                !((x.ExcludeFromReports || x.ManualProducedUnits == 0) && x.ManualReworkedUnits ==0 && x.ManualScrappedUnits ==0)).ToList();
                if (manualData.Count > 0)
                {
                    foreach (var item in manualData)
                    {
                        // Each interval gets its own package load, because it may lie outside the
                        // day range loaded by the caller.
                        dataModel.DataPackagingService.EnsureDataPackageLoaded(producingUnit, item.IntervalStart, item.IntervalEnd);
                        WorkTimeCache cached;
                        bool cacheHit;
                        lock (lockString)
                        {
                            if (workTimeProductionCache == null) workTimeProductionCache = new Dictionary<Guid, WorkTimeCache>();
                            // A hit needs an entry whose expiration is not before now; the lookup
                            // is locked, but the lock is released again before any calculation.
                            cacheHit = workTimeProductionCache.TryGetValue(item.WorkTimeID, out cached) && cached.ExpirationDate >= now;
                        }
                        if (cacheHit)
                        {
                            item.WorkTimeProductionTime = cached.Time;
                        }
                        else
                        {
                            PreparedProductionDataItem temp;
                            // When the interval lies inside the outer day range, the already
                            // prepared data can be reused instead of loading it again.
                            if (item.IntervalStart >= intervalStart && item.IntervalEnd <= intervalEnd)
                            {
                                // The temporary item shares the outer item's cycle, rework, scrap
                                // and calculation collections, and its only prepared interval is
                                // the current one.
                                temp = new PreparedProductionDataItem
                                {
                                    DefaultLongestCycleTime = dataItem.DefaultLongestCycleTime,
                                    DefaultOptimalCycleTime = dataItem.DefaultOptimalCycleTime,
                                    DefaultProductionStopThreshold = dataItem.DefaultProductionStopThreshold,
                                    DefaultShortestStopToDisplay = dataItem.DefaultShortestStopToDisplay,
                                    DefaultUnitsPerCycle = dataItem.DefaultUnitsPerCycle,
                                    DisableCycleSignalStopHandling = dataItem.DisableCycleSignalStopHandling,
                                    GoalValueOEE = dataItem.GoalValueOEE,
                                    PreparedCalculationIntervals = dataItem.PreparedCalculationIntervals,
                                    PreparedCycles = dataItem.PreparedCycles,
                                    PreparedIntervals = new IntervalList<PreparedIntervalDataItem>()
                                                {
                                                        new PreparedIntervalDataItem()
                                                            {
                                                                IntervalStart = item.IntervalStart,
                                                                IntervalEnd = item.IntervalEnd
                                                            }
                                                },
                                    PreparedReworks = dataItem.PreparedReworks,
                                    PreparedScraps = dataItem.PreparedScraps,
                                    ProducingUnit = dataItem.ProducingUnit,
                                    PulseProducingUnit = dataItem.PulseProducingUnit,


                                };
                            }
                            else
                            {
                                // Outside the outer range, a fresh item is prepared for just this
                                // interval, with manual calculation off and disableCache set.
                                temp = PrepareDataUsingReportModel(producingUnit, new List<ProductionDataInterval>()
                                                                       {
                                                                           new ProductionDataInterval
                                                                               {
                                                                                   IntervalStart = item.IntervalStart,
                                                                                   IntervalEnd = item.IntervalEnd,
                                                                                   ProducingUnit = producingUnit
                                                                               }
                                                                       }, dataModel, model, false, true);
                            }
                            OEEAsynchronCalculator oee = new OEEAsynchronCalculator(temp);
                            // The calculated interval ends at now at the latest, so an ongoing
                            // interval is not measured into the future.
                            CalculatedOEEDataItem oeeItem = oee.Calculate(new IntervalList<PreparedIntervalDataItem>()
                                                                              {
                                                                                  new PreparedIntervalDataItem
                                                                                      {
                                                                                          IntervalStart = item.IntervalStart,
                                                                                          IntervalEnd =  item.IntervalEnd <= RSDateTime.Now ? item.IntervalEnd : RSDateTime.Now
                                                                                      }
                                                                              });
                            // Production time is scheduled minus stop minus setup stop duration:
                            // 3600 scheduled, 600 stop and 300 setup seconds give 2700.
                            item.WorkTimeProductionTime = oeeItem.ScheduledDuration_data - oeeItem.StopDuration_data -
                                                          oeeItem.SetupStopDuration_data;
                            // Another thread may have stored this ID since the earlier lookup, so
                            // an existing entry is replaced rather than added twice.
                            lock (lockString)
                            {
                                if (!workTimeProductionCache.ContainsKey(item.WorkTimeID))
                                {
                                    // Ongoing intervals expire after ten seconds because their
                                    // time still grows, and finished ones after five minutes.
                                    workTimeProductionCache.Add(item.WorkTimeID, new WorkTimeCache()
                                                                                 {
                                                                                     Time = item.WorkTimeProductionTime,
                                                                                     ExpirationDate = (item.IsOngoing ? now.AddSeconds(10) : now.AddMinutes(5))
                                                                                 });
                                }
                                else
                                {
                                    workTimeProductionCache[item.WorkTimeID]=new WorkTimeCache()
                                                                                 {
                                                                                     Time = item.WorkTimeProductionTime,
                                                                                     ExpirationDate = (item.IsOngoing ? now.AddSeconds(10) : now.AddMinutes(5))
                                                                                 };
                                }
                            }
                        }
                        // Scrap counted in cycles is converted to units: 4 scrapped cycles at 10
                        // units per cycle become 40 units, written back onto the interval itself.
                        if (item.UseUnitsPerCycleOnScrap)
                        {
                            item.ManualScrappedUnits = item.ManualScrappedUnits*item.UnitsPerCycle;
                        }
                        // The record takes the first entry of WorkTimes, or the default value when
                        // that list is empty.
                        item.WorkTimeManualProductiondata.Add(new WorkTimeManualData
                                                                  {
                                                                      ManualProducedUnits = item.ManualProducedUnits,
                                                                      ManualReworkedUnits = item.ManualReworkedUnits,
                                                                      ManualScrappedUnits = item.ManualScrappedUnits,
                                                                      WorkTimeProductionTime = item.WorkTimeProductionTime,
                                                                      WorkTime = 
                                                                                item.WorkTimes.FirstOrDefault()
                                                                  });

                    }
                }
            }
        }
    }
}
