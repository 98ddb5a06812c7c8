/*
 * Returns a prepared report item from ReportModelCache for an entity-type Guid and an item Guid.
 * It compares the type against a fixed series of RSEntityTypes values and, on the first match,
 * passes the id to that prepared collection's GetItem. A type with no branch gives null instead of
 * an exception.
 */
using System;

namespace Library.DataProxy.Model
{
    public partial class ReportModelCache : IReportModelCache
    {
        /// <summary>
        /// Every branch returns at once, so only the first matching type is used. Adding a type
        /// needs a new branch here; otherwise its items read as null.
        /// </summary>
        public object GetItem(Guid type, Guid id)
        {
            if (type == global::DataRepositoryShared.RSEntityTypes.RSCategorizedStop)
            {
                return PreparedStops.GetItem(id);

            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSShiftInstance)
            {
                return PreparedShifts.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSShiftBreakInstance)
            {
                return PreparedShiftBreaks.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitCycle)
            {
                return PreparedCycles.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitScrap)
            {
                return PreparedScraps.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitRework)
            {
                return PreparedReworks.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitWorkTime)
            {
                return PreparedWorkTimes.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSOrderUsage)
            {
                return PreparedWorkTimes.GetItem(id);
            }
            if (type == global::DataRepositoryShared.RSEntityTypes.RSArticleUsage)
            {
                return PreparedWorkTimes.GetItem(id);
            }
            // Operator work time is served from PreparedIntervals, not PreparedWorkTimes.
            if (type == global::DataRepositoryShared.RSEntityTypes.RSOperatorWorkTime)
            {
                return PreparedIntervals.GetItem(id);
            }            
            // Null here only means the type matched no branch.
            return null;
        }
    }
}
