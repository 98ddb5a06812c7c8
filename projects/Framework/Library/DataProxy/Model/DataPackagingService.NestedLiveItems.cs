/*
 * Sends a live nested work-time or production-data item into every stored data package that holds
 * its work time. The instance method looks up package entities by the item's work time id, loads
 * each package from the cache or from the entity's serialized data, attaches or updates the item
 * on the matching work time, and saves the package. The static helper does the same attach on a
 * package already in memory and saves nothing.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {                
        /// <summary>
        /// Returns false only when the item is not a nested packable type or has no work time id;
        /// otherwise it returns true, even when no package matched or every update failed.
        /// </summary>
        private bool TryAddLiveNestedItemToPackages(IRSProxyItem item)
        {
            if (!CompressedBase.IsNestedWorkTimeItem(item) && !CompressedBase.IsProductionDataItem(item))
            {
                return false;
            }

            var workTimeId = GetLiveNestedWorkTimeId(item);
            if (workTimeId == Guid.Empty)
            {
                return false;
            }

            var matchingPackageEntities = FindPackageEntitiesContainingEntity(
                RSEntityTypes.RSCompressedProducingUnitWorkTime,
                workTimeId).ToList();

            // The lookups fall back in order: producing-unit work time, then article usage, then
            // order usage. A later search runs only when the earlier ones found nothing, so
            // matches from different types are never merged.
            if (matchingPackageEntities.Count == 0)
            {
                matchingPackageEntities = FindPackageEntitiesContainingEntity(
                    RSEntityTypes.RSCompressedArticleUsage,
                    workTimeId).ToList();
            }

            if (matchingPackageEntities.Count == 0)
            {
                matchingPackageEntities = FindPackageEntitiesContainingEntity(
                    RSEntityTypes.RSCompressedOrderUsage,
                    workTimeId).ToList();
            }

            log.Information(
                "[DataPackagingService] Nested packable item received. EntityTypeID=" +
                item.EntityTypeID +
                ", ID=" +
                item.ID +
                ", WorkTimeID=" +
                workTimeId +
                ", MatchingPackages=" +
                matchingPackageEntities.Count,
                "TryAddLiveNestedItemToPackages");

            if (matchingPackageEntities.Count == 0)
            {
                return true;
            }

            foreach (var packageEntity in matchingPackageEntities)
            {
                try
                {
                    DataPackage package;
                    // A cached package is used when there is one; otherwise the package is rebuilt
                    // from the entity's Data, and entities with null or empty Data are skipped.
                    if (!TryGetCachedPackage(packageEntity.ID, out package))
                    {
                        if (string.IsNullOrEmpty((string)packageEntity.Data))
                        {
                            continue;
                        }

                        package = DataPackage.Deserialize((string)packageEntity.Data);
                    }

                    var workTime = package.WorkTimes?.FirstOrDefault(wt => wt.ID == workTimeId);
                    if (workTime == null)
                    {
                        continue;
                    }

                    // This attach runs inside RunWithoutChangeRegistration, while the static
                    // helper below attaches directly.
                    CompressedBase.RunWithoutChangeRegistration(() =>
                        workTime.AttachOrUpdateNestedItem(item));

                    SavePackageEntity(packageEntity, package);

                    log.Information(
                        "[DataPackagingService] Updated nested item " +
                        item.ID +
                        " on work time " +
                        workTimeId +
                        " in package " +
                        packageEntity.ID +
                        ".");
                }
                catch (Exception ex)
                {
                    // Failures are caught per package, so one bad package does not stop updates to
                    // the rest.
                    log.Error(
                        "[DataPackagingService] Failed to add nested item " +
                        item.ID +
                        " to package " +
                        packageEntity.ID,
                        ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false when the item has no work time id, the package or its work times are null,
        /// or no work time has that id.
        /// </summary>
        private static bool AddLiveNestedItemToPackedWorkTime(
            DataPackage package,
            IRSProxyItem item)
        {
            var workTimeId = GetLiveNestedWorkTimeId(item);
            if (workTimeId == Guid.Empty || package?.WorkTimes == null)
            {
                return false;
            }

            var workTime = package.WorkTimes.FirstOrDefault(wt => wt.ID == workTimeId);
            if (workTime == null)
            {
                return false;
            }

            workTime.AttachOrUpdateNestedItem(item);
            return true;
        }
    }
}
