using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;
using IInformationMessage = Common.Interfaces.Messages.IInformationMessage;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Cache for reports on production intervals. It holds items and pre-sorted interval lists per
    /// category.
    /// </summary>
    public interface IReportModelCache
    {
        /// <summary>
        /// Update and Bulk are flags on a single add. AddItems takes several items at once.
        /// </summary>
        void AddItem(IRSProxyItem item, bool Update = false, bool Bulk = false);
        void AddItems(List<IRSProxyItem> items);
        object GetItem(Guid type, Guid id);

        SortedIntervalReportList<PreparedCycleDataItem> PreparedCycles { get; set; }
        SortedIntervalReportList<object> PreparedIntervals { get; set; }
        SortedIntervalReportList<object> PreparedReworks { get; set; }
        SortedIntervalReportList<object> PreparedScraps { get; set; }
        SortedIntervalReportList<object> PreparedSetupStatusIntervals { get; set; }
        SortedIntervalReportList<object> PreparedShifts { get; set; }
        SortedIntervalReportList<object> PreparedShiftBreaks { get; set; }
        SortedIntervalReportList<object> PreparedStops { get; set; }
        SortedIntervalReportList<object> PreparedWorkTimes { get; set; }
        SortedIntervalReportList<object> PreparedOEEIntervals { get; set; }

        void RemoveItem(object item);
        /// <summary>
        /// Removes the item later instead of at once, which allows calling it while the cache is
        /// being walked.
        /// </summary>
        void RemoveItemDeferred(object item);
        /// <summary>
        /// Returns the dimension intervals that fall between the two dates for the given model.
        /// </summary>
        List<object> GetDimensionIntervals(DateTime dataIntervalStart, DateTime dataIntervalEnd, IDataModel dataModel);
    }
}
