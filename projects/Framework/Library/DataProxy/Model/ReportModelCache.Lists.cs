/*
 * The entity type picks which fields give the interval: IntervalStart and IntervalEnd for most
 * types, TimeStamp and LastTimeStamp for cycles, and TimeStamp twice for scraps and reworks. The
 * producing unit and the update and bulk flags pass through unchanged to the chosen list.
 */
using System;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using RSEntityTypes = global::DataRepositoryShared.RSEntityTypes;

namespace Library.DataProxy.Model
{
    public partial class ReportModelCache
    {
        /// <summary>
        /// Files the item in the list for type (the lists RemoveItem and GetItem read), indexed by
        /// its producing unit over its interval; scraps and reworks stand at their time stamp,
        /// cycles from their first to their last time stamp. False when no list holds that type.
        /// </summary>
        private bool AddItemToSortedList(IRSProxyItem item, Guid type, bool update, bool bulk)
        {
            // Through the dynamic view, IntervalStart, TimeStamp and ProducingUnit are bound at
            // run time, so an item lacking one throws a RuntimeBinderException here. Because the
            // arguments are dynamic, the AddIntervalItem overload is also chosen at run time.
            dynamic entity = item;
            // Checks run in order and stop at the first match. Work times, order usages and
            // article usages share PreparedWorkTimes. Cycles are stored wrapped in a
            // PreparedCycleDataItem, not as the item itself.
            if (type == RSEntityTypes.RSCategorizedStop)
                PreparedStops.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSShiftInstance)
                PreparedShifts.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSShiftBreakInstance)
                PreparedShiftBreaks.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSProducingUnitCycle)
                PreparedCycles.AddIntervalItem(new PreparedCycleDataItem(item), entity.TimeStamp, entity.LastTimeStamp, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSProducingUnitScrap)
                PreparedScraps.AddIntervalItem(item, entity.TimeStamp, entity.TimeStamp, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSProducingUnitRework)
                PreparedReworks.AddIntervalItem(item, entity.TimeStamp, entity.TimeStamp, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSProducingUnitWorkTime || type == RSEntityTypes.RSOrderUsage || type == RSEntityTypes.RSArticleUsage)
                PreparedWorkTimes.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSSetupStatusInterval)
                PreparedSetupStatusIntervals.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSOperatorWorkTime)
                PreparedIntervals.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else if (type == RSEntityTypes.RSOEETotalDataItem)
                PreparedOEEIntervals.AddIntervalItem(item, entity.IntervalStart, entity.IntervalEnd, entity.ProducingUnit, update, bulk);
            else
                return false;
            // True says only that a list took the call; whether AddIntervalItem actually stored
            // the item is not reported.
            return true;
        }
    }
}
