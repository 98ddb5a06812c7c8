/*
 * Part of a partial class that holds the prepared stop, cycle, scrap, rework and interval lists of
 * a production item, a cache of prepared items shared by every instance, and a helper that reads
 * cycles for one producing unit from a report model cache. Before its first query the helper
 * checks once whether producing units carry a "CalculationProductionUnit" property and publishes
 * the result on RSOEEDataItem.ContainsAlternateUnits. The query then starts earlier by the longest
 * cycle time, so cycles that began before the interval but still overlap it are returned.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Model;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PreparedProductionDataItem
    {
        #region Properties
        /// <summary>
        /// The ProtoMember numbers 1 to 6 identify these lists in serialized data, so renumbering
        /// breaks reading data already written.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public IntervalList<PreparedIntervalDataItem> PreparedStops { get; set; } = new IntervalList<PreparedIntervalDataItem>();
        [ProtoBuf.ProtoMember(2)]
        public IntervalList<PreparedCycleDataItem> PreparedCycles { get; set; } = new IntervalList<PreparedCycleDataItem>();
        [ProtoBuf.ProtoMember(3)]
        public DateList PreparedScraps { get; set; } = new DateList();
        [ProtoBuf.ProtoMember(4)]
        public DateList PreparedReworks { get; set; } = new DateList();
        [ProtoBuf.ProtoMember(5)]
        public IntervalList<PreparedIntervalDataItem> PreparedIntervals { get; set; } = new IntervalList<PreparedIntervalDataItem>();
        [ProtoBuf.ProtoMember(6)]
        public IntervalList<PreparedIntervalDataItem> PreparedCalculationIntervals { get; set; } = new IntervalList<PreparedIntervalDataItem>();
        #endregion Properties

        #region Methods
        #region DataManagement
        /// <summary>
        /// A static list, so every PreparedProductionDataItem reads and writes the same cache.
        /// </summary>
        public static List<PreparedProductionDataItem> CachedPrepareData { get; set; } = new List<PreparedProductionDataItem>();
        static string lockString = "Lock";

        /// <summary>
        /// Stays false while the model has no producing units, so the property check repeats on
        /// each call until one exists.
        /// </summary>
        private static bool CacheSetContainsAlternateUnits { get; set; } = false;

        static IntervalList<PreparedCycleDataItem> GetCyclesFromReportModel(IReportModelCache model, DateTime intervalStart, DateTime intervalEnd, Guid producingUnitID)
        {
            //Only use the search for Alternat ProductionUnits if it was needed found during profiling:
            //GetCyclesFromReportModel is called very often. Each time Prepared...Model.GetItems() is called. But that item list was read from the db once for each producint unit when filling the cache. 
            //Using GetCyclesIntersecting(), if the cycle is longer than the intervall, the coresponding cycle wouldn't be found.
            if (CacheSetContainsAlternateUnits == false)
            {
                // Only the first producing unit is inspected, and its result is taken for all
                // units.
                var producingUnit = Environment.Current.Model.GetItems(RSEntityTypes.RSProducingUnit).FirstOrDefault();
                if (producingUnit != null)
                {
                    if (TypeHelper.PropertyExists(producingUnit, "CalculationProductionUnit"))
                    {
                        // Nothing here sets this back to false once it is true.
                        RSOEEDataItem.ContainsAlternateUnits = true;
                    }
                    // Set even when the property is missing, so the reflection check runs only
                    // once.
                    CacheSetContainsAlternateUnits = true;
                }
            }

            IntervalList<PreparedCycleDataItem> preparedCycles = new IntervalList<PreparedCycleDataItem>();
            // Example: for an interval from 08:00 to 09:00 with MaxCycleTime 600, cycles of the
            // given unit are searched from 07:50 to 09:00.
            preparedCycles.AddRange(model.PreparedCycles.GetIntersectingIntervals(intervalStart.AddSeconds(-ProductionDataItem.MaxCycleTime), intervalEnd, producingUnitID));
            return preparedCycles;
        }

        #region WorkTime storage
        /// <summary>
        /// Pairs a work time value with the moment it expires.
        /// </summary>
        class WorkTimeCache
        {
            public double Time { get; set; }
            public DateTime ExpirationDate { get; set; }
        }
        #endregion

        #endregion DataManagement
        #endregion Methods
    }
}
