/*
 * Builds one timeline measure point per report group from report data items for a production
 * overview chart. A first pass over every dimension interval measures the overall time span and
 * usage count, and uses them to switch off costly layers (shifts, usages, operator work times,
 * stops) and to narrow the time groupings offered to the user. A second pass, in group caption
 * order, collects each group's producing units, shifts, usages and work times, and adds their
 * intervals with the Get…Interval helpers. It then walks the group's span in buckets, queries OEE
 * data per bucket and adds OEE, production, scrap and rework intervals. The computed Disable…
 * flags and the selected grouping are fields on this view model that steer the second pass, so
 * they must be set before it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Utils.Time;
using Microsoft.Practices.Unity;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Precondition: source must yield at least one dimension interval, because Min and Max
        /// over an empty DateTime sequence throw; each report item also needs at least one interval
        /// and one producing unit.
        /// </summary>
        private List<ProductionOverviewMeasurePoint> GenerateData(IEnumerable<ReportDataItem> source)
        {
            List<ProductionOverviewMeasurePoint> measurePoints = new List<ProductionOverviewMeasurePoint>();

            var dimensionIntervalList = source.SelectMany(x => x.DimensionIntervals);

            // The overall span runs from the earliest start to the latest end over all groups, not
            // per group; the thresholds below are based on it.
            var minTime = dimensionIntervalList.Min(x => x.StartTime);
            var maxTime = dimensionIntervalList.Max(x => x.EndTime);

            var tOrderUsages = new List<IRSProxyItem>();
            var tArticleUsages = new List<IRSProxyItem>();

            foreach (var dimInterval in dimensionIntervalList)
            {
                // These usages are gathered without removing duplicates, so an entity seen in
                // several dimension intervals is counted more than once toward the threshold.
                tOrderUsages.AddRange(dimInterval.GetEntities(RSEntityTypes.RSOrderUsage));
                tArticleUsages.AddRange(dimInterval.GetEntities(RSEntityTypes.RSArticleUsage));
            }

            var tOrdersCount = tOrderUsages.Count;
            var tArticlesCount = tArticleUsages.Count;
            var tUsagesCount = tOrdersCount + tArticlesCount;


            // For example, 1500 order usages plus 600 article usages give 2100, so usage intervals
            // are not built for any group.
            if (tUsagesCount < 2000)
            {
                this.DisableWorkTimes = false;
            }
            else
            {
                
                this.DisableWorkTimes = true;
            }

            var totalTimespan = (maxTime - minTime).TotalDays;

            // Stops are shown only for spans of up to 14 days, and shifts and operator work times
            // only up to 33 days; a 20-day span keeps shifts and work times but drops stops.
            if (totalTimespan > 14)
            {
                this.DisableStops = true;
            }
            else
            {
                this.DisableStops = false;
            }

            if (totalTimespan > 33)
            {
                this.DisableOperatorWorkTimes = true;
                this.DisableShifts = true;
            }
            else
            {
                this.DisableShifts = false;
                this.DisableOperatorWorkTimes = false;
            }



            // Works on a copy, so allGroupings keeps every option for later calls and only the
            // list offered to the user shrinks. Each First call throws if allGroupings has no
            // matching entry.
            var filteredGroupings = allGroupings.ToList();

            // Worked example for a 40-day span: the 1-hour and 4-hour groupings are removed, the
            // 8-hour grouping stays (40 ≤ 64), week and month stay (40 ≥ 7 and 40 ≥ 32), and
            // quarter is removed (40 < 90).
            if (totalTimespan > 14)     // removing 1 hour grouping
            {
                filteredGroupings.Remove(allGroupings.First(x => x.Hours == 1));
            }

            if (totalTimespan > 32)     // removing 4 hour grouping
            {
                filteredGroupings.Remove(allGroupings.First(x => x.Hours == 4));
            }

            if (totalTimespan > 64)     // removing 8 hour grouping
            {
                filteredGroupings.Remove(allGroupings.First(x => x.Hours == 8));
            }

            // can't use weeks when timespan is less than 1 week
            if (totalTimespan < 7)
            {
                filteredGroupings.Remove(allGroupings.First(x => x.IntervalType == IntervalType.Week));
            }

            // can't use month when timespan is less than 1 month
            if (totalTimespan < 32)
            {
                filteredGroupings.Remove(allGroupings.First(x => x.IntervalType == IntervalType.Month));
            }

            // can't use quarter when timespan is less than 3 months
            if (totalTimespan < 90)
            {
                filteredGroupings.Remove(allGroupings.First(x => x.IntervalType == IntervalType.Quarter));
            }

            // If the current choice was filtered out, it falls back to the first entry of
            // allGroupings, and the change is raised by hand because the backing field is set
            // directly.
            if (!filteredGroupings.Contains(selectedGrouping))
            {
                selectedGrouping = allGroupings[0];
                this.NotifyPropertyChanged("SelectedGrouping");
            }


            this.AvailableTimeGroupings = filteredGroupings;

            // Ordering by GroupCaption sets the order of the returned measure points.
            foreach (var reportItem in source.OrderBy(x => x.GroupCaption))
            {
                var measurePoint = new ProductionOverviewMeasurePoint();
                measurePoints.Add(measurePoint);

                var intervalList = new List<TimeLineInterval>();

                // Each group uses its own precise span to clip its intervals, separate from the
                // overall span used for the flags.
                var minPreciseTime = reportItem.DimensionIntervals.Min(x => x.StartTime);
                var maxPreciseTime = reportItem.DimensionIntervals.Max(x => x.EndTime);

                #region Get Usages

                List<IRSProxyItem> producingUnits = new List<IRSProxyItem>();
                List<IRSProxyItem> shiftInstances = new List<IRSProxyItem>();
                List<IRSProxyItem> orderUsages = new List<IRSProxyItem>();
                List<IRSProxyItem> articleUsages = new List<IRSProxyItem>();
                List<IRSProxyItem> workTimes = new List<IRSProxyItem>();



                foreach (var dimInterval in reportItem.DimensionIntervals)
                {
                    producingUnits.AddRange(dimInterval.GetEntities(RSEntityTypes.RSProducingUnit));
                    shiftInstances.AddRange(dimInterval.GetEntities(RSEntityTypes.RSShiftInstance));
                    orderUsages.AddRange(dimInterval.GetEntities(RSEntityTypes.RSOrderUsage));
                    articleUsages.AddRange(dimInterval.GetEntities(RSEntityTypes.RSArticleUsage));
                    workTimes.AddRange(dimInterval.GetEntities(RSEntityTypes.RSOperatorWorkTime));
                }

                // An entity listed in several dimension intervals of the same group is kept once,
                // based on the items' own equality.
                producingUnits = producingUnits.Distinct().ToList();
                orderUsages = orderUsages.Distinct().ToList();
                articleUsages = articleUsages.Distinct().ToList();
                workTimes = workTimes.Distinct().ToList();
                shiftInstances = shiftInstances.Distinct().ToList();

                #endregion


                // The first producing unit names the measure point.
                measurePoint.Name = producingUnits.First().Caption;

                // Theme is read dynamically and may be missing or null; the color is only cast and
                // set when a main color is present, otherwise the point keeps its default.
                dynamic color = ((dynamic)producingUnits.First()).Theme?.MainColor;
                if (color != null)
                    measurePoint.Color = (Color)color;


                #region Shifts


                if (!DisableShifts)
                    foreach (dynamic shiftInstance in shiftInstances)
                    {
                        intervalList.Add(GetShiftInterval(minPreciseTime, maxPreciseTime, shiftInstance));
                    }

                #endregion




                #region Usages

                if (!DisableWorkTimes)
                {
                    foreach (dynamic orderUsage in orderUsages)
                    {
                        intervalList.Add(GetOrderUsageInterval(minPreciseTime, maxPreciseTime, orderUsage));
                    }

                    foreach (dynamic articleUsage in articleUsages)
                    {
                        intervalList.Add(GetArticleUsageInterval(minPreciseTime, maxPreciseTime, articleUsage));
                    }
                }

                #endregion

                #region OperatorWorkTimes

                if (!DisableOperatorWorkTimes)
                    foreach (dynamic workTime in workTimes)
                    {
                        intervalList.Add(GetOperatorWorkTimeInterval(minPreciseTime, maxPreciseTime, workTime));
                    }


                #endregion

                #region Stops

                if (!DisableStops)
                {
                    foreach (dynamic producingUnit in producingUnits)
                    {
                        DateTime? toTime = maxPreciseTime;

                        // TimeSpan.Days truncates, so null is passed as the end whenever the
                        // group's end is less than two whole days before now, or lies in the
                        // future.
                        if ((DateTime.Now - maxPreciseTime).Days <= 1)
                            toTime = null;

                        // The micro-stop flag is passed negated. Intervals that GetStopInterval
                        // returns as null are skipped.
                        var currentStopList = RSStopItem.GetRSStopItemsInIntervalList(producingUnit, minPreciseTime, toTime, 0, false, !microStopsVisible, false, false);
                        foreach (var stopItem in currentStopList)
                        {
                            var intervalItem = GetStopInterval(minPreciseTime, maxPreciseTime, stopItem);
                            if (intervalItem != null)
                                intervalList.Add(intervalItem);
                        }
                    }
                }

                #endregion


                #region Data

                foreach (dynamic producingUnit in producingUnits)
                {
                    // The bucket size is chosen per producing unit from the group's precise span
                    // unless the user picked a concrete grouping.
                    double tDaysInTimespan = (maxPreciseTime - minPreciseTime).TotalDays;

                    int tIntervalTypeAsHours = 0;
                    IntervalType tIntervalType = IntervalType.Day;

                    double tMaxScrappedUnits = 0;
                    double tMaxReworkedUnits = 0;

                    if (SelectedGrouping == null || SelectedGrouping.IntervalType == IntervalType.Automatic)
                    {
                        // Automatic grouping example: a 5-day span falls in the "≤ 7" branch and
                        // gives 4-hour buckets; a 90-day span gives 48-hour buckets; anything over
                        // 240 days uses calendar months.
                        if (tDaysInTimespan <= 2)
                        {
                            tIntervalTypeAsHours = 1;
                            tIntervalType = IntervalType.Hour;
                        }
                        else if (tDaysInTimespan <= 7)
                        {
                            tIntervalTypeAsHours = 4;
                            tIntervalType = IntervalType.Hour;
                        }
                        else if (tDaysInTimespan <= 60)
                        {
                            tIntervalTypeAsHours = 24;
                            tIntervalType = IntervalType.Day;
                        }
                        else if (tDaysInTimespan <= 120)
                        {
                            tIntervalTypeAsHours = 48;
                            tIntervalType = IntervalType.Day;
                        }
                        else if (tDaysInTimespan <= 240)
                        {
                            tIntervalTypeAsHours = 7 * 24;
                            tIntervalType = IntervalType.Week;
                        }
                        else
                        {
                            tIntervalType = IntervalType.Month;
                        }
                    }
                    else
                    {
                        tIntervalType = SelectedGrouping.IntervalType;
                        tIntervalTypeAsHours = SelectedGrouping.Hours;
                    }

                    var tNow = RSDateTime.Now;
                    // Walks from the group start to whichever comes first, the group end or the
                    // current time, so no buckets are made for the future.
                    for (var currentTime = minPreciseTime; currentTime < maxPreciseTime && currentTime < tNow;)
                    {
                        var fromTime = currentTime;
                        var toTime = currentTime;

                        switch (tIntervalType)
                        {
                            case IntervalType.Hour:
                                // The start is cut back to the full hour before the bucket size is
                                // added. Starting at 09:30 with 4-hour buckets, the first bucket
                                // ends at 13:00 and later ones fall on aligned boundaries (13:00
                                // to 17:00 and so on).
                                toTime = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day, fromTime.Hour, 0, 0).AddHours(tIntervalTypeAsHours);
                                break;
                            case IntervalType.Day:
                                // Day buckets are counted from midnight of the start day, so a
                                // 48-hour bucket starting at 15:00 ends two midnights later.
                                toTime = new DateTime(fromTime.Year, fromTime.Month, fromTime.Day, 0, 0, 0).AddHours(tIntervalTypeAsHours);
                                break;
                            case IntervalType.Week:
                                // Week, month and quarter buckets end at the start of the day
                                // after the last day of the current period.
                                toTime = fromTime.getLastDateOfWeek().AddDays(1);
                                break;
                            case IntervalType.Month:
                                toTime = fromTime.getLastDateOfMonth().AddDays(1);
                                break;
                            case IntervalType.Quarter:
                                toTime = fromTime.getLastDateOfQuarter().AddDays(1);
                                break;
                        }

                        // Clamping the last bucket to the group end and to now keeps queries
                        // inside the shown span; it also makes currentTime reach one of the loop
                        // limits, which ends the loop.
                        if (toTime > maxPreciseTime)
                        {
                            toTime = maxPreciseTime;
                        }

                        if (toTime > tNow)
                            toTime = tNow;


                        // One OEE query is made per bucket and producing unit, so a finer grouping
                        // over a long span means many calls.
                        var oeeDataItem = RSOEEDataItem.GetRSOEEDataItem(producingUnit, fromTime, toTime);

                        int tIntervalIndex = 0;

                        // An OEE interval is added unless the item reports no data; production,
                        // scrap and rework intervals are only added when their totals are
                        // positive.
                        if (oeeDataItem.NoData != true)
                        {
                            intervalList.Add(GetOEEInterval(fromTime, toTime, oeeDataItem, tIntervalIndex));
                        }

                        if (oeeDataItem.ProducedUnits_Total_data > 0)
                        {
                            intervalList.Add(GetProductionInterval(fromTime, toTime, oeeDataItem, tIntervalIndex));
                        }

                        if (oeeDataItem.ScrappedUnits_Total_data > 0)
                        {
                            intervalList.Add(GetScrapInterval(reportItem, fromTime, toTime, oeeDataItem, tIntervalIndex));
                        }

                        if (oeeDataItem.ReworkedUnits_Total_data > 0)
                        {
                            intervalList.Add(GetReworkInterval(reportItem, fromTime, toTime, oeeDataItem, tIntervalIndex));
                        }

                        // The running maxima across all buckets of this unit are used afterwards
                        // to scale the scrap and rework bars.
                        if (tMaxScrappedUnits < oeeDataItem.ScrappedUnits_Total_data)
                        {
                            tMaxScrappedUnits = oeeDataItem.ScrappedUnits_Total_data;
                        }

                        if (tMaxReworkedUnits < oeeDataItem.ReworkedUnits_Total_data)
                        {
                            tMaxReworkedUnits = oeeDataItem.ReworkedUnits_Total_data;
                        }

                        currentTime = toTime;
                    }

                    // The scrap and rework intervals are found again by these caption suffixes, so
                    // they must match the captions the scrap and rework intervals carry.
                    string tDataScrapName = reportItem.GroupCaption + "scr";
                    string tDataReworkName = reportItem.GroupCaption + "rew";

                    // Set bar max value to the highest scrapped and reworked total units of the producing unit.
                    foreach (TimeLineInterval interval in intervalList)
                    {
                        if(interval.Caption == tDataScrapName)
                        {
                            interval.BarMax = tMaxScrappedUnits;
                        }

                        if (interval.Caption == tDataReworkName)
                        {
                            interval.BarMax = tMaxReworkedUnits;
                        }
                    }

                    // Without editing rights, every interval's open action is swapped for one that
                    // does nothing, so clicking an interval has no effect.
                    if (!CheckUserEditingRights())
                    {
                        foreach (TimeLineInterval interval in intervalList)
                        {
                            interval.OpenAction = item => { return; };
                        }
                    }

                    // Stores a copy, so later additions to intervalList do not change intervals
                    // already assigned to this measure point.
                    measurePoint.Intervals = new List<TimeLineInterval>(intervalList);
                }

                #endregion
            }

            return measurePoints;
        }


    }
}
