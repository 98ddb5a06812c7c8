/*
 * Turns each item of Source into report items built from its stops and stores them in
 * FilteredSource, with the flags choosing the shape. SingleStops gives one item per stop. With no
 * grouping flag set, each source item becomes one total. Otherwise stops are grouped by interrupt
 * reason category, by stop reason or by station, checked in that order. Each item carries either a
 * stop count or a summed duration, depending on _getCountOfStops, plus a share of scheduled time
 * in Field8. Payload holds the stop itself, a list of stops, or an array of stops and their sum,
 * depending on the mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Modules.OfficeTools.View;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils.Time;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class StopDataFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Builds a new list on every call and replaces FilteredSource, so items from an earlier
        /// run are never reused.
        /// </summary>
        protected override void ApplyFilter()
        {
            // prepare source
            var temp = new List<ReportDataItem>();
            // A null Source skips all work and leaves FilteredSource as an empty list.
            if (Source != null)
            {
                foreach (var dataItem in Source)
                {
                    // Stops are fetched per source item, so every item built below belongs to
                    // exactly one source item.
                    List<dynamic> stops = _reportModel.GetStops(dataItem, false, false);
                    // SingleStops takes precedence over every grouping flag.
                    if (SingleStops)
                    {
                        temp.AddRange(stops.Select(stop =>
                        {
                            // One item per stop: the value is the stop's duration and the date is
                            // the stop's end. Field8 is the duration as a percentage of scheduled
                            // time, rounded to one decimal, or null when no scheduled time is
                            // above zero.
                            ReportDataItem newDataItem = new ReportDataItem
                            {
                                AppliedFilters = dataItem.AppliedFilters,
                                GroupCaption = GetStopName(stop),
                                Date = stop.IntervalEnd,
                                DataPoint = stop.Duration,
                                Field8 = stop.OEEMetaDataItem.ScheduledDuration_data > 0
                                    ? Math.Round(stop.Duration / stop.OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null,
                                DisplayPoint = ((double)stop.Duration).FormatTimeSpan(false),
                                Payload = stop
                            };

                            return newDataItem;
                        }));
                    }
                    else
                    {
                        // The plain total applies only when all five grouping flags are off, and
                        // it keeps the source item's own caption by copying it.
                        if (!GroupByInterruptReasonCategory && !GroupByStopReasonSchedule && !AddSubGroups && !GroupByStopReason && !GroupByStation)
                        {
                            // DimensionIntervals is copied into a new list here, so the copy
                            // doesn't share that list with the source item, unlike the grouped
                            // items below.
                            var scopeDataItem = new ReportDataItem(dataItem)
                            {
                                DimensionIntervals = dataItem.DimensionIntervals.ToList()
                            };

                            // In count mode, Field8 stays as copied from the source item because
                            // no percentage is computed.
                            if (_getCountOfStops)
                            {
                                scopeDataItem.DisplayPoint = stops.Count.ToString();
                                scopeDataItem.DataPoint = stops.Count;
                            }
                            else
                            {
                                scopeDataItem.DisplayPoint = stops.Sum(x => (double)x.Duration).FormatTimeSpan(false);
                                scopeDataItem.DataPoint = stops.Sum(x => (double)x.Duration);
                                // The first stop's scheduled duration is the denominator for the
                                // whole total. For example, stops of 600 and 300 against a
                                // scheduled 3600 give 900 / 3600 * 100 = 25.
                                if (stops.Count > 0)
                                {
                                    var first = stops.FirstOrDefault();
                                    scopeDataItem.Field8 = first.OEEMetaDataItem.ScheduledDuration_data > 0
                                        ? Math.Round(scopeDataItem.DataPoint / first.OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null;
                                }
                            }
                            // Payload here is a plain list of the stops; grouped items use an
                            // object array instead.
                            scopeDataItem.Payload = stops.ToList();
                            // The cast truncates, so a total of 90.6 sorts as 90, while grouped
                            // items round it to 91.
                            scopeDataItem.GroupSortKey = (int)scopeDataItem.DataPoint;
                            temp.Add(scopeDataItem);
                        }
                        else if (!GroupByStopReasonSchedule)
                        {
                            string currentScopeName = "";
                            if (!AddSubGroups)
                            {
                                currentScopeName = (!string.IsNullOrWhiteSpace(dataItem.GroupCaption) ? dataItem.GroupCaption + " " : "");
                            }

                            // When GroupByStopReasonSchedule is set, or only AddSubGroups is set,
                            // none of the branches below match and this source item adds nothing.
                            if (GroupByInterruptReasonCategory)
                            {
                                // Categories are ordered by SortOrder and then by Caption, and
                                // every category gets an item even when it has no stops.
                                foreach (dynamic category in ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current
                                    .Model
                                    .GetItems(RSEntityTypes.RSInterruptReasonCategory, true)
                                    .OrderBy(x => ((dynamic)x).SortOrder).ThenBy(x => x.Caption))
                                {
                                    ReportDataItem categoryDataItem = new ReportDataItem();
                                    categoryDataItem.DimensionIntervals = dataItem.DimensionIntervals;
                                    categoryDataItem.GroupCaption = category.ToString();

                                    categoryDataItem.ReportDataItems = new List<ReportDataItem>();
                                    // A stop reason is included in every interrupt category listed
                                    // in its InterruptReasonCategories, so one reason can appear
                                    // under several categories. Stops without a Category are left
                                    // out of this mode.
                                    categoryDataItem.ReportDataItems.AddRange(stops.Where(x => x.Category != null && x.Category.InterruptReasonCategories.Contains(category))
                                        .GroupBy(stop => stop.Category)
                                        .Select(g => new { g = g, sum = g.Sum(x => (double)x.Duration) })
                                        .Select(a =>
                                        {
                                            // A group is never empty, so FirstOrDefault always
                                            // returns a stop whose Category supplies the caption
                                            // and colour.
                                            ReportDataItem subItem = new ReportDataItem();
                                            subItem.DimensionIntervals = dataItem.DimensionIntervals;
                                            subItem.GroupCaption = currentScopeName + a.g.FirstOrDefault().Category.ToString();
                                            subItem.Color = a.g.FirstOrDefault().Category.Color;

                                            subItem.DisplayPoint = !_getCountOfStops ? a.g.Sum(x => (double)x.Duration).FormatTimeSpan(false)
                                                : a.g.Count().ToString();
                                            subItem.DataPoint = _getCountOfStops ? a.g.Count() : a.sum;

                                            // Field8 is null in count mode, and also when the
                                            // first stop of the group has no scheduled time above
                                            // zero.
                                            subItem.Field8 = !_getCountOfStops && a.g.First().OEEMetaDataItem.ScheduledDuration_data > 0
                                                ? Math.Round(a.sum / a.g.First().OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null;
                                            // Rounding before the cast keeps the sort key closest
                                            // to the value: a sum of 90.6 gives 91.
                                            subItem.GroupSortKey = (int)Math.Round(_getCountOfStops ? a.g.Count() : a.sum);
                                            // stops
                                            subItem.Payload = new object[]{
                                            a.g.ToList(),
                                            a.sum
                                        };

                                            return subItem;
                                        }).ToList());
                                    // A category with at least one reason sums its children;
                                    // otherwise it gets a placeholder.
                                    if (categoryDataItem.ReportDataItems.Count > 0)
                                    {
                                        // Each child value is truncated before summing, so
                                        // children of 10.7 and 20.6 give 30, not 31.
                                        categoryDataItem.DataPoint = (int)Math.Round((double)categoryDataItem.ReportDataItems.Sum(x => (int)x.DataPoint));
                                        // In count mode DisplayPoint is given the number itself
                                        // rather than a string.
                                        categoryDataItem.DisplayPoint = _getCountOfStops ? categoryDataItem.DataPoint : DateTimeExtensions.FormatTimeSpan(categoryDataItem.DataPoint, false);
                                        categoryDataItem.GroupSortKey = (int)categoryDataItem.DataPoint;
                                        // The category takes its colour from its first child
                                        // reason.
                                        categoryDataItem.Color = categoryDataItem.ReportDataItems.FirstOrDefault().Color;
                                        // The category payload holds the total stop count and the
                                        // total duration of all child groups, read from each
                                        // child's payload list and sum.
                                        categoryDataItem.Payload = new object[]
                                        {
                                            categoryDataItem.ReportDataItems.Sum(x => (int)x.Payload[0].Count),
                                            categoryDataItem.ReportDataItems.Sum(x => (double)x.Payload[1])
                                        };
                                    }
                                    else
                                    {
                                        // An empty category still appears in the output as "-" in
                                        // gray, with a zero payload in the same two-slot shape.
                                        categoryDataItem.DataPoint = 0;
                                        categoryDataItem.DisplayPoint = "-";
                                        categoryDataItem.Color = Colors.Gray;
                                        categoryDataItem.GroupSortKey = 0;
                                        categoryDataItem.Payload = new object[]
                                        {
                                            0, 0
                                        };
                                    }

                                    temp.Add(categoryDataItem);
                                }
                            }
                            else if (GroupByStopReason)
                            {
                                // Groups stops by their Category; stops with a null Category are
                                // handled by the two blocks that follow.
                                temp.AddRange(stops.Where(x => x.Category != null)
                                    .GroupBy(x => x.Category, x => x).Select(g => new { g = g, sum = g.Sum(x => (double)x.Duration) })
                                    .Select(a =>
                                    {
                                        ReportDataItem subItem = new ReportDataItem();
                                        subItem.DimensionIntervals = dataItem.DimensionIntervals;
                                        // The caption uses Category.Name here, while the category
                                        // mode uses the category's ToString.
                                        subItem.GroupCaption = currentScopeName + a.g.FirstOrDefault().Category.Name;
                                        subItem.Color = a.g.FirstOrDefault().Category.Color;

                                        subItem.DisplayPoint = !_getCountOfStops ? a.g.Sum(x => (double)x.Duration).FormatTimeSpan(false)
                                            : a.g.Count().ToString();
                                        subItem.DataPoint = _getCountOfStops ? a.g.Count() : a.sum;

                                        subItem.Field8 = !_getCountOfStops && a.g.First().OEEMetaDataItem.ScheduledDuration_data > 0
                                            ? Math.Round(a.sum / a.g.First().OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null;
                                        subItem.GroupSortKey = (int)Math.Round(_getCountOfStops ? a.g.Count() : a.sum);
                                        // stops
                                        subItem.Payload = new object[]{
                                            a.g.ToList(),
                                            a.g.Sum(x => (double)x.Duration)
                                        };

                                        return subItem;
                                    }).ToList());
                                // Uncategorised micro stops are collected together, so grouping on
                                // IsMicroStop yields at most one item, captioned _locMicroStops
                                // and coloured light gray.
                                temp.AddRange(stops.Where(x => x.Category == null)
                                    .Where(x => x.IsMicroStop)
                                    .GroupBy(stop => stop.IsMicroStop, x => x).Select(g => new { g = g, sum = g.Sum(x => (double)x.Duration) })
                                    .Select(a =>
                                    {
                                        ReportDataItem subItem = new ReportDataItem();
                                        subItem.DimensionIntervals = dataItem.DimensionIntervals;
                                        subItem.GroupCaption = currentScopeName + _locMicroStops;
                                        subItem.Color = Colors.LightGray;

                                        subItem.DisplayPoint = !_getCountOfStops ? a.g.Sum(x => (double)x.Duration).FormatTimeSpan(false)
                                            : a.g.Count().ToString();
                                        subItem.DataPoint = _getCountOfStops ? a.g.Count() : a.sum;

                                        subItem.GroupSortKey = (int)Math.Round(_getCountOfStops ? a.g.Count() : a.sum);

                                        // Field8 is computed the same way as for categorised
                                        // groups, from the first stop's scheduled duration.
                                        subItem.Field8 = !_getCountOfStops && a.g.First().OEEMetaDataItem.ScheduledDuration_data > 0
                                            ? Math.Round(a.sum / a.g.First().OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null;
                                        subItem.Payload = new object[]{
                                            a.g.ToList(),
                                            a.sum
                                        };

                                        return subItem;
                                    }).ToList());
                                // The rest of the uncategorised stops form at most one red item
                                // captioned _locUncategorizedStops, so each stop of this source
                                // lands in exactly one of the three blocks.
                                temp.AddRange(stops.Where(x => x.Category == null)
                                    .Where(x => !x.IsMicroStop)
                                    .GroupBy(stop => stop.IsMicroStop, x => x).Select(g => new { g = g, sum = g.Sum(x => (double)x.Duration) })
                                    .Select(a =>
                                    {
                                        ReportDataItem subItem = new ReportDataItem();
                                        subItem.DimensionIntervals = dataItem.DimensionIntervals;
                                        subItem.GroupCaption = currentScopeName + _locUncategorizedStops;
                                        subItem.Color = Colors.Red;

                                        subItem.DisplayPoint = !_getCountOfStops ? a.g.Sum(x => (double)x.Duration).FormatTimeSpan(false)
                                            : a.g.Count().ToString();
                                        subItem.DataPoint = _getCountOfStops ? a.g.Count() : a.sum;

                                        subItem.GroupSortKey = (int)Math.Round(_getCountOfStops ? a.g.Count() : a.sum);

                                        subItem.Field8 = !_getCountOfStops && a.g.First().OEEMetaDataItem.ScheduledDuration_data > 0
                                            ? Math.Round(a.sum / a.g.First().OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null;
                                        subItem.Payload = new object[]{
                                            a.g.ToList(),
                                            a.sum
                                        };

                                        return subItem;
                                    }).ToList());
                            }
                            else if (GroupByStation)
                            {
                                // Only stops with a CategorizedStop and a Station are counted; any
                                // other stop is dropped from station grouping.
                                temp.AddRange(stops.Where(x => x.CategorizedStop != null && x.CategorizedStop.Station != null)
                                    .GroupBy(stop => stop.CategorizedStop.Station, x => x).Select(g => new { g = g, sum = g.Sum(x => (double)x.Duration) })
                                    .Select(a =>
                                    {
                                        ReportDataItem subItem = new ReportDataItem();
                                        subItem.DimensionIntervals = dataItem.DimensionIntervals;
                                        // A group is never empty, so the first stop's station
                                        // supplies both the name and the colour.
                                        subItem.GroupCaption = currentScopeName + a.g.FirstOrDefault().CategorizedStop.Station.Name;
                                        subItem.Color = a.g.FirstOrDefault().CategorizedStop.Station.Color;

                                        subItem.DisplayPoint = !_getCountOfStops ? a.g.Sum(x => (double)x.Duration).FormatTimeSpan(false)
                                            : a.g.Count().ToString();
                                        subItem.DataPoint = _getCountOfStops ? a.g.Count() : a.sum;

                                        subItem.GroupSortKey = (int)Math.Round(_getCountOfStops ? a.g.Count() : a.sum);

                                        subItem.Field8 = !_getCountOfStops && a.g.First().OEEMetaDataItem.ScheduledDuration_data > 0
                                            ? Math.Round(a.sum / a.g.First().OEEMetaDataItem.ScheduledDuration_data * 100, 1) : null;
                                        subItem.Payload = new object[]{
                                            a.g.ToList(),
                                            a.sum
                                        };

                                        return subItem;
                                    }).ToList());
                            }
                        }
                    }
                }
            }

            // Only the single-stop mode is numbered here; grouped items keep the sort keys set
            // above.
            if (SingleStops)
            {
                // The counter runs across the stops of all source items, giving 0, 1, 2… by
                // ascending IntervalStart of each stop in Payload. Only GroupSortKey changes; temp
                // keeps the order in which it was built.
                int grp = 0;
                temp.OrderBy(x => x.Payload.IntervalStart).ToList().ForEach(x => x.GroupSortKey = grp++);
            }

            FilteredSource = temp;
        }
    }
}
