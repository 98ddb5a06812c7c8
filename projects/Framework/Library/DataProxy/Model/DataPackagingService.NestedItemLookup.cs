/*
 * Resolves an entity instance ID and an entity type ID to a proxy item held inside a
 * producing-unit work time. One method searches the data model's work times and the other searches
 * the report model's compressed work times. Both scan in order and return the first ID match, or
 * null when nothing matches.
 */
using System;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {

        /// <summary>
        /// Only the scrap, rework and produced-unit type IDs can match here; any other type ID
        /// walks every work time and returns null.
        /// </summary>
        private IRSProxyItem FindNestedDataModelItem(Guid entityInstanceId, Guid entityTypeId)
        {
            // Items are dynamic, so the child collection properties below are bound at run time.
            foreach (dynamic item in this.dataModel.GetItems(RSEntityTypes.RSProducingUnitWorkTime, true))
            {
                if (entityTypeId == RSEntityTypes.RSProducingUnitWorkTimeScrap)
                {
                    // A null child collection is treated as empty, so the work time is skipped
                    // instead of breaking the loop.
                    foreach (var scrap in item.ProducingUnitWorkTimeScraps ?? Enumerable.Empty<IRSProxyItem>())
                        if (scrap.ID == entityInstanceId)
                            return scrap;
                }

                if (entityTypeId == RSEntityTypes.RSProducingUnitWorkTimeRework)
                {
                    foreach (var rework in item.ProducingUnitWorkTimeReworks ?? Enumerable.Empty<IRSProxyItem>())
                        if (rework.ID == entityInstanceId)
                            return rework;
                }

                if (entityTypeId == RSEntityTypes.RSProducingUnitWorkTimeProducedUnit)
                {
                    foreach (var worktimeCycle in item.ProducingUnitWorkTimeProducedUnits ?? Enumerable.Empty<IRSProxyItem>())
                        if (worktimeCycle.ID == entityInstanceId)
                            return worktimeCycle;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the data-model search, this one can return a work time itself, for the five type
        /// IDs checked first.
        /// </summary>
        private IRSProxyItem FindNestedCompressedItem(Guid entityInstanceId, Guid entityTypeId)
        {
            // The range from DateTime.MinValue to DateTime.MaxValue takes in every interval that
            // overlaps any date.
            foreach (var compressedItem in this.reportModel.PreparedWorkTimes.GetIntersectingIntervals(DateTime.MinValue, DateTime.MaxValue))
            {
                var worktime = compressedItem as CompressedProducingUnitWorkTime;
                if (worktime == null)
                    continue;

                if (worktime.ID == entityInstanceId && (entityTypeId == RSEntityTypes.RSProducingUnitWorkTime
                    || entityTypeId == RSEntityTypes.RSArticleUsage
                    || entityTypeId == RSEntityTypes.RSOrderUsage
                    || entityTypeId == RSEntityTypes.RSPulseProductionData
                    || entityTypeId == RSEntityTypes.RSProductionData))
                {
                    // For the two production data types, the attached ProductionData is preferred.
                    // If it is null, the work time itself is returned instead.
                    if ((entityTypeId == RSEntityTypes.RSPulseProductionData || entityTypeId == RSEntityTypes.RSProductionData)
                        && worktime.ProductionData != null)
                    {
                        return worktime.ProductionData;
                    }

                    return worktime;
                }

                // A work time whose ID matches while the type ID names a child type still reaches
                // these child searches.
                if (entityTypeId == RSEntityTypes.RSProducingUnitWorkTimeScrap)
                {
                    var scrap = worktime.ProducingUnitWorkTimeScraps?.FirstOrDefault(x => x.ID == entityInstanceId);
                    if (scrap != null)
                        return scrap;
                }

                if (entityTypeId == RSEntityTypes.RSProducingUnitWorkTimeRework)
                {
                    var rework = worktime.ProducingUnitWorkTimeReworks?.FirstOrDefault(x => x.ID == entityInstanceId);
                    if (rework != null)
                        return rework;
                }

                if (entityTypeId == RSEntityTypes.RSProducingUnitWorkTimeProducedUnit)
                {
                    var worktimeCycle = worktime.ProducingUnitWorkTimeProducedUnits?.FirstOrDefault(x => x.ID == entityInstanceId);
                    if (worktimeCycle != null)
                        return worktimeCycle;
                }
            }

            return null;
        }
    }
}
