/*
 * Builds the flat list of speed-loss rows for a report. For each dimension interval and each
 * producing unit in it, the code fetches the unit's speed losses for that period and clips each
 * loss to the interval. It emits one row per uncategorized loss, or one row per categorization
 * when the loss has reasons; categorized rows also carry the station, the reason and the newest
 * comment. Every row runs Calculate before it is collected. If the report applies an active
 * stop-reason filter, the list is then narrowed by reason and station.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Services;

namespace Library.Reports.Service
{

    public partial class SpeedLossCalculator
    {
        /// <summary>
        /// Get speed losses from DimensionIntervals
        /// </summary>
        public static List<SpeedLossItem> GetSpeedLosses(ReportDataItem reportDataItem)
        {
            var result = new List<SpeedLossItem>();

            foreach (var dimensionInterval in reportDataItem.DimensionIntervals)
            {
                var producingUnits = dimensionInterval.GetEntities(RSEntityTypes.RSProducingUnit);
                var start = dimensionInterval.StartTime;
                var end = dimensionInterval.EndTime;
                // End is capped at the current time, so an interval reaching into the future is
                // only counted up to now.
                if (end > RSDateTime.Now)
                {
                    end = RSDateTime.Now;
                }

                foreach (var producingUnit in producingUnits)
                {
                    var speedLosses = GetSpeedLossInPeriod(producingUnit, start, end, 0, false, false, true);

                    // Losses are handled as dynamic, so members such as IntervalStart and
                    // Categorizations are resolved at run time.
                    foreach (dynamic speedLoss in speedLosses)
                    {
                        var intervalstart = speedLoss.IntervalStart;
                        var intervalEnd = speedLoss.IntervalEnd;
                        // Clip the loss to the dimension interval, e.g. a loss from 08:00 to 10:00
                        // inside an interval from 09:00 to 12:00 becomes 09:00 to 10:00.
                        if (intervalstart < start) { intervalstart = start; }
                        if (intervalEnd > end) { intervalEnd = end; }

                        if (speedLoss.Categorizations.Count == 0)  // Calculate general losses (no stop reason on them)
                        {
                            var speedLossItem = new SpeedLossItem();
                            speedLossItem.ProducingUnit = producingUnit;
                            speedLossItem.IntervalStart = intervalstart;
                            speedLossItem.IntervalEnd = intervalEnd;
                            // A loss without categorizations yields a single row with a multiple
                            // of 1 and a null Category.
                            speedLossItem.PercentageMultiple = 1;
                            speedLossItem.Calculate();

                            result.Add(speedLossItem);
                            continue;
                        }

                        // Split up on reason
                        foreach (var item in speedLoss.Categorizations)
                        {
                            var speedLossItem = new SpeedLossItem();
                            speedLossItem.ProducingUnit = producingUnit;
                            speedLossItem.IntervalStart = intervalstart;
                            speedLossItem.IntervalEnd = intervalEnd;
                            // Every row split from one loss gets the same multiple, e.g. a loss
                            // with three categorizations gives three rows, each with
                            // PercentageMultiple 3.
                            speedLossItem.PercentageMultiple = speedLoss.Categorizations.Count;
                            speedLossItem.Category = item.Reason;
                            speedLossItem.Station = item.Station;
                            speedLossItem.SpeedLossCategoryItem = item;
                            List<object> comments = ALNEVIO.RSProduction.Framework.Services.CommentHelper.GetCommentsOnItem(item);

                            // Comments are ordered newest first by Timestamp, so the first entry
                            // is the latest one.
                            System.Collections.Generic.List<dynamic> sortedByData = comments.Cast<dynamic>().OrderByDescending(x => x.Timestamp).ToList();

                            if (sortedByData.Count > 0)
                            {
                                // The row shows the newest comment's text plus a count of the
                                // rest, e.g. three comments give the newest text followed by "
                                // (+2)".
                                var comment = sortedByData.FirstOrDefault().Text.ToString();
                                if (sortedByData.Count > 1)
                                {
                                    comment += " (+" + (sortedByData.Count -1) +  ")";
                                }
                                speedLossItem.Comment = comment; 
                            }

                            // CategorizedStop is a new object built from the row's station and
                            // reason, separate from the categorization stored in
                            // SpeedLossCategoryItem.
                            var catItem = new SpeedLossCategoryItem();
                            catItem.Station = speedLossItem.Station;
                            catItem.StopReason = speedLossItem.Category;
                            speedLossItem.CategorizedStop = catItem;

                            speedLossItem.Calculate();

                            result.Add(speedLossItem);
                        }
                    }
                }
            }

            // The filter is matched by its exact type, so a subclass of the filter view model is
            // not picked up.
            dynamic stopReasonFilter = reportDataItem.AppliedFilters.FirstOrDefault(x => x.GetType() == typeof(ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters.StopReasonFilterViewModel));

            var ret = new List<SpeedLossItem>();
            if (stopReasonFilter != null && stopReasonFilter.FilterIsActive)
            {
                // A row is kept when its reason passes and its station passes. The reason passes
                // if it is in the filtered reasons, if only stations are filtered, or if it is
                // null and micro stops or uncategorized stops are shown. The station passes if no
                // stations are filtered or the row's non-null station is among them.
                ret = result.Where(x =>
                    (bool)(((stopReasonFilter.FilteredStopReasonItems.Count == 0 && stopReasonFilter.FilteredStations.Count > 0) ||
                    stopReasonFilter.FilteredStopReasonItems.Contains(x.Category) ||
                    (stopReasonFilter.ShowMicroStops && x.Category == null && x.IsMicroStop) ||
                    (stopReasonFilter.ShowUncategorizedStops && x.Category == null && !x.IsMicroStop)) &&
                    (stopReasonFilter.FilteredStations.Count == 0 ||
                    (x.Station != null && stopReasonFilter.FilteredStations.Contains(x.Station))))).ToList();
            }
            else
            {
                // With no filter, or an inactive one, every computed row is returned.
                ret = result;
            }

            return ret;
        }
    }
}
