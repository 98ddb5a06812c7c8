/*
 * Turns the dimension intervals of a data model's report cache into report items and the figures
 * shown for them. CreateDimensions and CreateAndFilterDimensions read the intervals of a period,
 * cut them to it and store them in DimensionIntervals. The GroupBy methods sort intervals into
 * grouped ReportDataItems, either by connected entity or by calendar period; the period groupings
 * split intervals at period borders. The stop, scrap, rework and OEE methods take one such item
 * and gather data for the producing units of its intervals, within each interval's own time span.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Utils.Time;
using DataRepositoryShared;
using Library.Reports.Service;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// The report model the report module builds once: dimension intervals from the data model's
    /// report cache, their groupings by dimension or period, and the stops, scraps, reworks and
    /// OEE figures of a report item's intervals.
    /// </summary>
    public partial class ReportModel
    {
        /// <summary>
        /// Used by SpeedLossesAvailable, AvailableDimensions, GetReworks and GetOEE;
        /// CreateDimensions reads the model passed to it instead.
        /// </summary>
        private readonly IDataModel _model;
        private readonly IEnvironment _environment;
        private readonly ILog _log;
        /// <summary>
        /// One extractor serves every GetScraps call.
        /// </summary>
        private readonly DataExtractor _extractor = new DataExtractor();

        public ReportModel(IDataModel model, IEnvironment environment, ILog log)
        {
            _model = model;
            _environment = environment;
            _log = log;
            // Starts empty, so the property is never null before the first CreateDimensions call.
            DimensionIntervals = new List<DimensionInterval>();
        }

        /// <summary>The intervals of the last CreateDimensions call.</summary>
        public List<DimensionInterval> DimensionIntervals { get; private set; }

        public List<Dimension> AvailableDimensions
        {
            // ToList makes a new list on each read, so callers can change it without touching the
            // model's collection.
            get { return _model.AllDimensionTypes.ToList(); }
        }

        /// <summary>Whether the data model defines the speed loss entity the calculator creates.</summary>
        public bool SpeedLossesAvailable
        {
            // Any non-null result of the lookup counts as available.
            get { return _model.GetItem(RSEntityTypes.RSEntityDefinition, new Guid("f63743d5-590c-4bca-a8d3-416bf0df730d"), false) != null; }
        }

        #region groupings

        public IEnumerable<ReportDataItem> GroupByDimension(IEnumerable<DimensionInterval> intervals, Guid entityTypeID)
        {
            // With no template item, the groups carry only the grouping fields.
            return GroupByDimension(intervals, entityTypeID, null);
        }

        /// <summary>
        /// One grouped item per entity of the type that the intervals are connected to, holding the
        /// intervals of that entity; an interval connected to two entities is in both groups.
        /// </summary>
        public IEnumerable<ReportDataItem> GroupByDimension(IEnumerable<DimensionInterval> intervals, Guid entityTypeID, ReportDataItem basedOnItem)
        {
            // Keyed by entity ID, so every interval of one entity lands in one group. The result
            // is not sorted; GroupSortKey holds the caption for callers that sort.
            var groups = new Dictionary<Guid, ReportDataItem>();
            // A null interval sequence gives an empty list.
            foreach (var interval in intervals ?? Enumerable.Empty<DimensionInterval>())
            {
                foreach (var entity in interval.GetEntities(entityTypeID))
                {
                    ReportDataItem group;
                    if (!groups.TryGetValue(entity.ID, out group))
                    {
                        group = new ReportDataItem();
                        if (basedOnItem != null)
                            ReportDataItem.ShallowCopy(basedOnItem, group);
                        group.IsGrouped = true;
                        group.GroupEntity = entity;
                        group.GroupCaption = entity.Caption;
                        group.GroupSortKey = entity.Caption;
                        group.DimensionIntervals = new List<DimensionInterval>();
                        groups.Add(entity.ID, group);
                    }
                    ((List<DimensionInterval>)group.DimensionIntervals).Add(interval);
                }
            }
            // The same interval object is added to each group it belongs to, so a change to it
            // shows in all of them.
            return groups.Values.ToList();
        }

        public IEnumerable<ReportDataItem> GroupByQuarter(IEnumerable<DimensionInterval> intervals)
        {
            // The key is the quarter number alone, so the first quarters of all years share one
            // group; GroupByYearQuarter keys by the quarter's start date instead.
            return GroupByPeriod(intervals, QuarterStart, d => d.AddMonths(3), d => d.Quarter(), d => "Q" + d.Quarter(), false);
        }

        public IEnumerable<ReportDataItem> GroupByYearQuarter(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, QuarterStart, d => d.AddMonths(3), d => d, d => d.Year + " Q" + d.Quarter(), false);
        }

        public IEnumerable<ReportDataItem> GroupByYearQuarterWhole(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, QuarterStart, d => d.AddMonths(3), d => d, d => d.Year + " Q" + d.Quarter(), true);
        }

        public IEnumerable<ReportDataItem> GroupByMonth(IEnumerable<DimensionInterval> intervals)
        {
            // Keyed by month number, so the groups run January to December and each holds that
            // month across all years.
            return GroupByPeriod(intervals, MonthStart, d => d.AddMonths(1), d => d.Month, d => CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(d.Month), false);
        }

        public IEnumerable<ReportDataItem> GroupByYearMonth(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, MonthStart, d => d.AddMonths(1), d => d, d => d.ToString("yyyy-MM"), false);
        }

        public IEnumerable<ReportDataItem> GroupByYearMonthWhole(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, MonthStart, d => d.AddMonths(1), d => d, d => d.ToString("yyyy-MM"), true);
        }

        public IEnumerable<ReportDataItem> GroupByWeek(IEnumerable<DimensionInterval> intervals)
        {
            // The key is the ISO week number alone, so week 1 of different years shares a group.
            return GroupByPeriod(intervals, WeekStart, d => d.AddDays(7), d => d.GetIso8601WeekOfYear(), d => d.GetIso8601WeekOfYear().ToString(), false);
        }

        public IEnumerable<ReportDataItem> GroupByYearWeek(IEnumerable<DimensionInterval> intervals)
        {
            // Keyed by the Monday the week starts on, so weeks of different years stay apart and
            // sort by date.
            return GroupByPeriod(intervals, WeekStart, d => d.AddDays(7), d => d, YearWeekCaption, false);
        }

        public IEnumerable<ReportDataItem> GroupByYearWeekWhole(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, WeekStart, d => d.AddDays(7), d => d, YearWeekCaption, true);
        }

        public IEnumerable<ReportDataItem> GroupByDayOfMonth(IEnumerable<DimensionInterval> intervals)
        {
            // Keyed by day number 1 to 31, across all months.
            return GroupByPeriod(intervals, d => d.Date, d => d.AddDays(1), d => d.Day, d => d.Day.ToString(), false);
        }

        public IEnumerable<ReportDataItem> GroupByDayOfYear(IEnumerable<DimensionInterval> intervals)
        {
            // Keyed by the date itself, so each calendar day is its own group.
            return GroupByPeriod(intervals, d => d.Date, d => d.AddDays(1), d => d, d => d.ToShortDateString(), false);
        }

        public IEnumerable<ReportDataItem> GroupByDateWhole(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, d => d.Date, d => d.AddDays(1), d => d, d => d.ToShortDateString(), true);
        }

        public IEnumerable<ReportDataItem> GroupByDayOfWeek(IEnumerable<DimensionInterval> intervals)
        {
            // Monday first: Sunday's key is 7.
            return GroupByPeriod(intervals, d => d.Date, d => d.AddDays(1), d => d.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)d.DayOfWeek, d => CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(d.DayOfWeek), false);
        }

        public IEnumerable<ReportDataItem> GroupByHour(IEnumerable<DimensionInterval> intervals)
        {
            // The key is the hour 0 to 23, so the same hour of every day shares a group.
            return GroupByPeriod(intervals, HourStart, d => d.AddHours(1), d => d.Hour, d => d.ToString("HH:00"), false);
        }

        public IEnumerable<ReportDataItem> GroupByHourAndDate(IEnumerable<DimensionInterval> intervals)
        {
            return GroupByPeriod(intervals, HourStart, d => d.AddHours(1), d => d, d => d.ToString("yyyy-MM-dd HH:00"), false);
        }

        private static DateTime HourStart(DateTime d) { return new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0); }
        private static DateTime MonthStart(DateTime d) { return new DateTime(d.Year, d.Month, 1); }
        /// <summary>
        /// For an input whose Quarter() is 3, the month is (3 − 1) × 3 + 1 = 7, so the period
        /// starts on the first of July.
        /// </summary>
        private static DateTime QuarterStart(DateTime d) { return new DateTime(d.Year, (d.Quarter() - 1) * 3 + 1, 1); }
        /// <summary>
        /// Steps back to Monday: Monday gives (1 + 6) % 7 = 0 days, Wednesday (3 + 6) % 7 = 2, and
        /// Sunday (0 + 6) % 7 = 6.
        /// </summary>
        private static DateTime WeekStart(DateTime d) { return d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7)); }

        /// <summary>
        /// The week number is padded to two digits, so week 5 shows as "W05".
        /// </summary>
        private static string YearWeekCaption(DateTime weekStart)
        {
            // The ISO year of a week is the year of its Thursday.
            return weekStart.AddDays(3).Year + " W" + weekStart.GetIso8601WeekOfYear().ToString("00");
        }

        /// <summary>
        /// Cuts the intervals at the period borders and groups the pieces by the key of their
        /// period, in key order. The whole variants keep only the periods that have ended.
        /// </summary>
        private IEnumerable<ReportDataItem> GroupByPeriod(IEnumerable<DimensionInterval> intervals, Func<DateTime, DateTime> periodStart, Func<DateTime, DateTime> nextPeriod, Func<DateTime, IComparable> key, Func<DateTime, string> caption, bool onlyWholePeriods)
        {
            // Groups come out in key order. All keys of one call come from the same key function
            // and so share a type, which the comparison needs.
            var groups = new SortedDictionary<IComparable, ReportDataItem>();
            // Read once, so every piece in this call is judged against the same instant.
            DateTime now = RSDateTime.Now;
            foreach (var interval in intervals ?? Enumerable.Empty<DimensionInterval>())
            {
                DateTime start = interval.StartTime;
                // Each pass emits one piece, from start to the earlier of the period end and the
                // interval end. For hour grouping, 10:30–12:15 gives 10:30–11:00, 11:00–12:00 and
                // 12:00–12:15. An interval whose end is not after its start gives no pieces.
                while (start < interval.EndTime)
                {
                    DateTime period = periodStart(start);
                    DateTime periodEnd = nextPeriod(period);
                    DateTime end = periodEnd < interval.EndTime ? periodEnd : interval.EndTime;
                    // Whole-period mode tests the period's end, not the piece's end, so a piece
                    // inside a finished period is kept even if the interval goes on. A skipped
                    // piece still advances start below.
                    if (!onlyWholePeriods || periodEnd <= now)
                    {
                        // The piece's times are set on the object Clone returns, not on the
                        // interval being split.
                        var piece = interval.Clone(false);
                        piece.StartTime = start;
                        piece.EndTime = end;
                        piece.IsTimeInterval = true;
                        // Records which period the piece was cut for.
                        piece.TimeIntervalGroupingDate = period;

                        IComparable groupKey = key(period);
                        ReportDataItem group;
                        if (!groups.TryGetValue(groupKey, out group))
                        {
                            // The caption comes from the first period seen for the key; where keys
                            // merge periods, such as month numbers, later periods add to this
                            // group under that caption.
                            group = new ReportDataItem
                            {
                                IsGrouped = true,
                                GroupCaption = caption(period),
                                GroupSortKey = groupKey,
                                DimensionIntervals = new List<DimensionInterval>()
                            };
                            groups.Add(groupKey, group);
                        }
                        ((List<DimensionInterval>)group.DimensionIntervals).Add(piece);
                    }
                    // periodStart never lies after start and nextPeriod moves forward, so start
                    // reaches at least the next border and the loop ends at interval.EndTime.
                    start = end;
                }
            }
            return groups.Values.ToList();
        }

        #endregion

        #region dimensions

        /// <summary>
        /// The dimension intervals the data model's report cache holds for the period; capped
        /// intervals are cut to the period.
        /// </summary>
        public List<DimensionInterval> CreateDimensions(IDataModel model, DateTime intervalStart, DateTime intervalEnd, bool capEdgesTointerval = true, bool useDayOffset = false, object dimensionModelDefinition = null, bool includeActAndEnergyProducingUnits = false)
        {
            var result = new List<DimensionInterval>();
            // Reads the report cache of the model passed in, which may differ from the one given
            // to the constructor.
            foreach (DimensionInterval interval in model.ReportModel.GetDimensionIntervals(intervalStart, intervalEnd, model))
            {
                // Intervals that only touch the period, such as one ending exactly at
                // intervalStart, are dropped.
                if (interval.EndTime <= intervalStart || interval.StartTime >= intervalEnd)
                    continue;
                var item = interval;
                // Only intervals that stick out are cut: 06:00–14:00 with a period of 08:00–12:00
                // becomes 08:00–12:00. The new times are set on Clone's result, not on the
                // interval the cache returned.
                if (capEdgesTointerval && (interval.StartTime < intervalStart || interval.EndTime > intervalEnd))
                {
                    item = interval.Clone(false);
                    if (item.StartTime < intervalStart) item.StartTime = intervalStart;
                    if (item.EndTime > intervalEnd) item.EndTime = intervalEnd;
                }
                // Intervals that were not cut are the cache's own objects, so this also sets Model
                // on them.
                if (item.Model == null)
                    item.Model = model;
                result.Add(item);
            }
            // Replaced on every call, even with an empty list.
            DimensionIntervals = result;
            return result;
        }

        /// <summary>
        /// CreateDimensions, keeping the intervals connected to one of the given entities.
        /// </summary>
        public List<DimensionInterval> CreateAndFilterDimensions(IDataModel model, DateTime intervalStart, DateTime intervalEnd, List<Guid> filteredDims, bool capEdgesTointerval = true, bool useDayOffset = false, object dimensionModelDefinition = null, bool includeActAndEnergyProducingUnits = false)
        {
            // A null filter keeps everything. Otherwise an interval stays if any of its connected
            // dimension ID sets shares at least one ID with filteredDims.
            var result = CreateDimensions(model, intervalStart, intervalEnd, capEdgesTointerval, useDayOffset, dimensionModelDefinition, includeActAndEnergyProducingUnits)
                .Where(x => filteredDims == null || x.ConnectedDimensions.Values.Any(ids => ids.Overlaps(filteredDims)))
                .ToList();
            // Replaces the unfiltered list that CreateDimensions has just stored.
            DimensionIntervals = result;
            return result;
        }

        /// <summary>
        /// Overlapping or touching intervals become one, with the dimensions of both.
        /// </summary>
        public IEnumerable<DimensionInterval> MergeIntervals(IEnumerable<DimensionInterval> intervals)
        {
            // For 08–10, 09–11, 11–12 and 13–14 the result is 08–12 and 13–14; touching ends merge
            // because the test uses <=.
            var merged = new List<DimensionInterval>();
            DimensionInterval current = null;
            // After sorting by start, each interval only needs comparing with the latest merged
            // one.
            foreach (var interval in intervals.OrderBy(x => x.StartTime))
            {
                if (current != null && interval.StartTime <= current.EndTime)
                {
                    // An interval lying inside the current one never shortens its end.
                    if (interval.EndTime > current.EndTime)
                        current.EndTime = interval.EndTime;
                    current.Merge(interval.ConnectedDimensions);
                    continue;
                }
                // Later end changes and merged dimensions go onto Clone's result rather than onto
                // the input interval.
                current = interval.Clone(true);
                merged.Add(current);
            }
            return merged;
        }

        #endregion

        #region stops, scraps, reworks and OEE

        /// <summary>
        /// The stops of the producing units of the item's intervals within those intervals, each
        /// once; with includeSpeedLossesByDefault the units' speed losses of the same periods too.
        /// </summary>
        public List<object> GetStops(ReportDataItem item, bool discardFutureStops = false, bool includeSpeedLossesByDefault = false)
        {
            // Contains compares by Equals, so a stop found through several intervals or units is
            // listed once.
            var stops = new List<object>();
            foreach (var interval in item.DimensionIntervals)
            {
                foreach (var producingUnit in interval.GetEntities(RSEntityTypes.RSProducingUnit))
                {
                    foreach (var stop in RSStopItem.GetRSStopItemsInIntervalList(producingUnit, interval.StartTime, interval.EndTime, 0, false, false, false, false))
                    {
                        // Stops that start after the current time are skipped, but only when
                        // asked.
                        if (discardFutureStops && stop.IntervalStart > RSDateTime.Now)
                            continue;
                        if (!stops.Contains(stop))
                            stops.Add(stop);
                    }
                    // Speed losses already listed, such as from an earlier interval of the same
                    // unit, are skipped.
                    if (includeSpeedLossesByDefault)
                        stops.AddRange(SpeedLossCalculator.GetSpeedLossInPeriod(producingUnit, interval.StartTime, interval.EndTime).Where(x => !stops.Contains(x)));
                }
            }
            return stops;
        }

        /// <summary>
        /// Duration in seconds and count of the item's stops.
        /// </summary>
        public double[] GetStopDurationCountPair(ReportDataItem item, bool includeUncategorized = true)
        {
            // Calls GetStops with its defaults, so future stops are kept and speed losses are left
            // out. Stops of 60 s and 120 s give { 180, 2 }.
            return DurationCountPair(GetStops(item).Cast<dynamic>().Where(x => includeUncategorized || x.Category != null));
        }

        public double[] GetStopDurationCountPairForInterruptType(ReportDataItem item, object interruptType)
        {
            // Stops without a category never match an interrupt type.
            return DurationCountPair(GetStops(item).Cast<dynamic>().Where(x => x.Category != null && Equals(x.Category.InterruptType, interruptType)));
        }

        public double[] GetStopDurationCountPairForStopReason(ReportDataItem item, object stopReason)
        {
            // Equals(null, null) is true, so a null stopReason selects the uncategorized stops.
            return DurationCountPair(GetStops(item).Cast<dynamic>().Where(x => Equals(x.Category, stopReason)));
        }

        private static double[] DurationCountPair(IEnumerable<dynamic> stops)
        {
            var list = stops.ToList();
            // Index 0 holds the total duration in seconds, index 1 the number of stops.
            return new double[] { list.Sum(x => (double)((DateTime)x.IntervalEnd - (DateTime)x.IntervalStart).TotalSeconds), list.Count };
        }

        /// <summary>
        /// What the units could have produced during the stops, at their ideal cycle time.
        /// </summary>
        public double GetLostProducedAmount(List<object> stopItems)
        {
            // A 600 s stop on a unit with a 30 s ideal cycle time adds 600 / 30 = 20. Units whose
            // cycle time is zero or less add nothing, which also avoids dividing by zero.
            double lost = 0;
            foreach (dynamic stop in stopItems)
            {
                double cycleTime = stop.ProducingUnit.IdealCycleTime;
                if (cycleTime > 0)
                    lost += ((DateTime)stop.IntervalEnd - (DateTime)stop.IntervalStart).TotalSeconds / cycleTime;
            }
            return lost;
        }

        public List<BasicDataItem> GetStopsGroupedByCategory(object producingUnit, DateTime startTime, DateTime? endTime, IDataModel model, bool onlyCategorized = false, bool onlyProduction = false, bool onlyScheduled = true, bool onlyVisible = false)
        {
            var stops = RSStopItem.GetRSStopItemsInIntervalList(producingUnit, startTime, endTime, 0, false, onlyProduction, onlyScheduled, onlyVisible);
            // All uncategorized stops form one group, with an empty name.
            return stops.Where(x => !onlyCategorized || x.Category != null)
                .GroupBy(x => (object)x.Category)
                .Select(g =>
                {
                    dynamic category = g.Key;
                    // DoubleVal is the summed duration in seconds. An open-ended query gets the
                    // current time as IntervalEnd.
                    var item = new BasicDataItem
                    {
                        Name = category != null ? (string)category.Name : "",
                        SourceObjects = g.Cast<object>().ToList(),
                        SourceObject = category,
                        SourceCount = g.Count(),
                        DoubleVal = g.Sum(x => (x.IntervalEnd - x.IntervalStart).TotalSeconds),
                        IntervalStart = startTime,
                        IntervalEnd = endTime ?? RSDateTime.Now
                    };
                    item.TimeSpan = TimeSpan.FromSeconds(item.DoubleVal);
                    // The color is copied only when the category holds a WPF Color.
                    if (category != null && category.Color is System.Windows.Media.Color)
                        item.Color = category.Color;
                    return item;
                }).ToList();
        }

        /// <summary>
        /// Runs the per-period grouping once for each shift and adds groups with the same name
        /// together.
        /// </summary>
        public List<BasicDataItem> GetStopsGroupedByCategory(List<object> shiftInstances, object producingUnit, IDataModel model, bool onlyCategorized = false, bool onlyProduction = false, bool onlyScheduled = true, bool onlyVisible = false)
        {
            var result = new List<BasicDataItem>();
            foreach (dynamic shift in shiftInstances)
            {
                foreach (var item in GetStopsGroupedByCategory(producingUnit, (DateTime)shift.IntervalStart, (DateTime?)shift.IntervalEnd, model, onlyCategorized, onlyProduction, onlyScheduled, onlyVisible))
                {
                    // Groups are matched by Name, so all uncategorized groups and any categories
                    // that share a name merge into one. The first group keeps its SourceObject,
                    // Color and interval times.
                    var same = result.FirstOrDefault(x => x.Name == item.Name);
                    if (same == null)
                    {
                        result.Add(item);
                        continue;
                    }
                    // Adds to the SourceObjects list of the first group found, which came from an
                    // earlier shift's result.
                    same.SourceObjects.AddRange(item.SourceObjects);
                    same.SourceCount += item.SourceCount;
                    same.DoubleVal += item.DoubleVal;
                    // TimeSpan is recomputed from the summed seconds so that it matches DoubleVal.
                    same.TimeSpan = TimeSpan.FromSeconds(same.DoubleVal);
                }
            }
            return result;
        }

        /// <summary>
        /// The item's scraps (see DataExtractor.GetScraps), only those added by a signal or only
        /// the others when asked.
        /// </summary>
        public List<ReportDataItem> GetScraps(ReportDataItem item, bool onlyAddedBySignal = false, bool onlyNotAddedBySignal = false)
        {
            // With neither flag every scrap is kept; with onlyAddedBySignal only those added by a
            // signal; with onlyNotAddedBySignal only the others. If both flags are set,
            // onlyAddedBySignal decides.
            return _extractor.GetScraps(item)
                .Where(x => !(onlyAddedBySignal || onlyNotAddedBySignal) || AddedBySignal(x.Payload) == onlyAddedBySignal)
                .ToList();
        }

        private static bool AddedBySignal(dynamic scrap)
        {
            // A scrap without an AddedBySignal property counts as not added by a signal.
            return TypeHelper.PropertyExist(scrap, "AddedBySignal") && scrap.AddedBySignal == true;
        }

        /// <summary>
        /// The reworks of the producing units of the item's intervals within those intervals.
        /// </summary>
        public List<ReportDataItem> GetReworks(ReportDataItem item)
        {
            var reworks = new List<object>();
            foreach (var interval in item.DimensionIntervals)
            {
                foreach (var producingUnit in interval.GetEntities(RSEntityTypes.RSProducingUnit))
                {
                    // Looks up reworks by unit ID in the prepared reworks of the constructor's
                    // model, not the model that built the intervals. Contains keeps each rework
                    // once.
                    foreach (object rework in _model.ReportModel.PreparedReworks.GetIntersectingIntervals(interval.StartTime, interval.EndTime, producingUnit.ID))
                    {
                        if (!reworks.Contains(rework))
                            reworks.Add(rework);
                    }
                }
            }
            // Each rework becomes an item dated by its start.
            return reworks.Cast<dynamic>().Select(x => new ReportDataItem { Payload = x, Date = (DateTime?)x.IntervalStart }).ToList();
        }

        /// <summary>
        /// The OEE of the producing units over the item's intervals.
        /// </summary>
        public RSOEEDataItem GetOEE(ReportDataItem dataItem)
        {
            // The OEE comes from the constructor's model, and Calculate must run before OEEData is
            // read.
            var group = new DimensionIntervalGroup { Model = _model };
            group.Intervals.AddRange(dataItem.DimensionIntervals);
            group.Calculate();
            return group.OEEData;
        }

        #endregion
    }
}
