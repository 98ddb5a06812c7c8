/*
 * Contract for a report model. It holds dimension intervals and available dimensions, and builds
 * intervals from a data model over a time span. It regroups interval sequences into report data
 * items by dimension or by calendar and clock units. It also derives stops, scraps, reworks, stop
 * totals and OEE for a single report data item.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public interface IReportModel
    {
        List<DimensionInterval> DimensionIntervals { get; }
        List<Dimension> AvailableDimensions { get; }
        bool SpeedLossesAvailable { get; }

        /// <summary>
        /// Overload taking an extra ReportDataItem that the grouping is based on; the overload
        /// below leaves it out.
        /// </summary>
        IEnumerable<ReportDataItem> GroupByDimension(IEnumerable<DimensionInterval> intervals, Guid entityTypeID, ReportDataItem basedOnItem);
        IEnumerable<ReportDataItem> GroupByDimension(IEnumerable<DimensionInterval> intervals, Guid entityTypeID);
        /// <summary>
        /// The calendar and clock groupings below take only the interval sequence, while the
        /// dimension groupings above also need an entity type ID.
        /// </summary>
        IEnumerable<ReportDataItem> GroupByQuarter(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByYearQuarter(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByYearQuarterWhole(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByMonth(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByYearMonth(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByYearMonthWhole(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByWeek(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByYearWeek(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByYearWeekWhole(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByDayOfMonth(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByDayOfYear(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByDateWhole(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByDayOfWeek(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByHour(IEnumerable<DimensionInterval> intervals);
        IEnumerable<ReportDataItem> GroupByHourAndDate(IEnumerable<DimensionInterval> intervals);

        /// <summary>
        /// Groups stops by category for one producing unit from startTime to an optional endTime.
        /// By default only scheduled stops are included, and the categorized, production and
        /// visible filters are off.
        /// </summary>
        List<BasicDataItem> GetStopsGroupedByCategory(object producingUnit, DateTime startTime, DateTime? endTime, IDataModel model, bool onlyCategorized = false, bool onlyProduction = false, bool onlyScheduled = true, bool onlyVisible = false);
        /// <summary>
        /// Same grouping over a list of shift instances instead of a time span, with the same
        /// filter defaults.
        /// </summary>
        List<BasicDataItem> GetStopsGroupedByCategory(List<object> shiftInstances, object producingUnit, IDataModel model, bool onlyCategorized = false, bool onlyProduction = false, bool onlyScheduled = true, bool onlyVisible = false);

        /// <summary>
        /// Builds intervals over the span. Capping edges to the span defaults on; the day offset
        /// and extra producing units default off.
        /// </summary>
        List<DimensionInterval> CreateDimensions(IDataModel model, DateTime intervalStart, DateTime intervalEnd, bool capEdgesTointerval = true, bool useDayOffset = false, object dimensionModelDefinition = null, bool includeActAndEnergyProducingUnits = false);
        /// <summary>
        /// Like CreateDimensions, plus a list of dimension Guids to filter by.
        /// </summary>
        List<DimensionInterval> CreateAndFilterDimensions(IDataModel model, DateTime intervalStart, DateTime intervalEnd, List<Guid> filteredDims, bool capEdgesTointerval = true, bool useDayOffset = false, object dimensionModelDefinition = null, bool includeActAndEnergyProducingUnits = false);

        /// <summary>
        /// These three methods return double[] and differ only in the filter: none, with
        /// uncategorized stops included by default, an interrupt type, or a stop reason.
        /// </summary>
        double[] GetStopDurationCountPair(ReportDataItem item, bool includeUncategorized = true);
        double[] GetStopDurationCountPairForInterruptType(ReportDataItem item, object interruptType);
        double[] GetStopDurationCountPairForStopReason(ReportDataItem item, object stopReason);
        double GetLostProducedAmount(List<object> stopItems);

        List<object> GetStops(ReportDataItem item, bool discardFutureStops = false, bool includeSpeedLossesByDefault = false);
        List<ReportDataItem> GetScraps(ReportDataItem item, bool onlyAddedBySignal = false, bool onlyNotAddedBySignal = false);
        List<ReportDataItem> GetReworks(ReportDataItem item);
        RSOEEDataItem GetOEE(ReportDataItem dataItem);

        IEnumerable<DimensionInterval> MergeIntervals(IEnumerable<DimensionInterval> intervals);
    }
}
