/*
 * Declares a cache of proxy items and prepared report intervals. Items go in singly or in bulk and
 * come out untyped, looked up by type and id. Removal is either immediate or deferred.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;
using IInformationMessage = Common.Interfaces.Messages.IInformationMessage;

namespace Library.DataProxy.Model
{
    public interface IReportModelCache
    {
        /// <summary>
        /// Both flags default to false. Their parameter names are capitalised, so named arguments
        /// must match that casing.
        /// </summary>
        void AddItem(IRSProxyItem item, bool Update = false, bool Bulk = false);
        void AddItems(List<IRSProxyItem> items);
        object GetItem(Guid type, Guid id);

        /// <summary>
        /// Cycles use a typed element list, while every other prepared list holds dynamic elements,
        /// so members on those are resolved only at runtime.
        /// </summary>
        SortedIntervalReportList<PreparedCycleDataItem> PreparedCycles { get; set; }
        SortedIntervalReportList<dynamic> PreparedIntervals { get; set; }
        SortedIntervalReportList<dynamic> PreparedReworks { get; set; }
        SortedIntervalReportList<dynamic> PreparedScraps { get; set; }
        SortedIntervalReportList<dynamic> PreparedSetupStatusIntervals { get; set; }
        SortedIntervalReportList<dynamic> PreparedShifts { get; set; }
        SortedIntervalReportList<dynamic> PreparedShiftBreaks { get; set; }
        SortedIntervalReportList<dynamic> PreparedStops { get; set; }
        SortedIntervalReportList<dynamic> PreparedWorkTimes { get; set; }
        SortedIntervalReportList<dynamic> PreparedOEEIntervals { get; set; }

        void RemoveItem(object item);
        void RemoveItemDeferred(object item);
        List<object> GetDimensionIntervals(DateTime dataIntervalStart, DateTime dataIntervalEnd, IDataModel dataModel);
    }
}
