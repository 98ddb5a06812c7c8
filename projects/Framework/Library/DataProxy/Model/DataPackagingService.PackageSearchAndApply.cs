/*
 * Locates stored package proxies and brings serialized entity changes into their unpacked
 * packages. Proxies can be matched by producing unit and an overlapping time interval, or by
 * unpacking each one and checking whether it holds a given entity. Unpacking uses the cached
 * package for the proxy's ID when there is one, and otherwise loads it from data. The apply
 * methods route a change by entity type to list or nested helpers, and return whether the package
 * was modified.
 */
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;


namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {

        /// <summary>
        /// Results are produced lazily, so the proxy list is walked only as the caller enumerates.
        /// </summary>
        private IEnumerable<dynamic> FindMatchingPackageEntities(Guid producingUnitId, DateTime intervalStart, DateTime intervalEnd)
        {
            var knownPackages = GetKnownPackageProxies();

            foreach (var item in knownPackages)
            {
                dynamic packageEntity = item;
                // Proxies without a producing unit are skipped before their ID is read. The
                // overlap test is strict: a package from 08:00 to 10:00 fails a request for 10:00
                // to 12:00, because 10:00 < 10:00 is false, so intervals that only touch do not
                // match.
                if (packageEntity.ProducingUnit != null &&
                    packageEntity.ProducingUnit.ID == producingUnitId &&
                    intervalStart < packageEntity.IntervalEnd &&
                    intervalEnd > packageEntity.IntervalStart)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Every known proxy is unpacked to inspect its contents, so the cost grows with the number
        /// of packages. Proxies whose package comes back null are skipped.
        /// </summary>
        private IEnumerable<dynamic> FindPackageEntitiesContainingEntity(Guid compressedEntityTypeId, Guid entityInstanceId)
        {
            var knownPackages = GetKnownPackageProxies();

            foreach (var item in knownPackages)
            {
                DataPackage package = GetUnpackedPackage(item);

                if (package != null && PackageContainsEntity(package, compressedEntityTypeId, entityInstanceId))
                {
                    yield return item;
                }
            }
        }

        private DataPackage GetUnpackedPackage(dynamic packageProxy)
        {
            if (packageProxy == null)
            {
                return null;
            }

            dynamic proxy = packageProxy;
            // A cache hit avoids rebuilding the package from its stored data.
            if (TryGetCachedPackage(proxy.ID, out DataPackage cachedPackage))
            {
                return cachedPackage;
            }

            return LoadPackageFromData(packageProxy);
        }


        /// <summary>
        /// Every work time that references orderId either gets the same deserialized order instance
        /// or has its order cleared. Deserialization happens once, before the loop, and only when
        /// the change is not a delete.
        /// </summary>
        private static bool ApplyProductionOrderToPackage(DataPackage package, Guid orderId, string serializedEntity, bool isDelete)
        {

            bool updated = false;
            CompressedProductionOrder updatedOrder = null;
            if (!isDelete)
            {
                updatedOrder = Deserialize<CompressedProductionOrder>(serializedEntity);
            }

            foreach (var workTime in package.WorkTimes)
            {
                if (workTime.Order == null || workTime.Order.ID != orderId)
                {
                    continue;
                }

                // On delete only the order reference is cleared; the work time itself stays in the
                // package.
                workTime.Order = isDelete ? null : updatedOrder;
                updated = true;
            }

            // Initialize runs only when at least one work time changed, and the return value tells
            // the caller whether that happened.
            if (updated)
            {
                package.Initialize();
            }

            return updated;
        }

        /// <summary>
        /// The deserializer is passed to ApplyListChange as a lambda, so that method decides when,
        /// or whether, to deserialize. The nested helpers are always called with false as their
        /// last argument.
        /// </summary>
        private static bool ApplyEntityToPackage(DataPackage package, ChangeBase change, string serializedEntity)
        {
            var entityTypeId = change.EntityTypeID;
            if (change.EntityTypeID == RSEntityTypes.RSCompressedStop)
            {
                return ApplyListChange(package.Stops, () => Deserialize<CompressedStop>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedShiftInstance)
            {
                return ApplyListChange(package.Shifts, () => Deserialize<CompressedShiftInstance>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedShiftBreak)
            {
                return ApplyListChange(package.Breaks, () => Deserialize<CompressedShiftBreak>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedCycle)
            {
                return ApplyListChange(package.Cycles, () => Deserialize<CompressedCycle>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedWorkTimeCycle)
            {
                // Work-time cycles are sent to the same produced-unit handler as the produced-unit
                // type below.
                return ApplyNestedProducedUnitChange(package, serializedEntity, false);
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedScrap)
            {
                return ApplyListChange(package.Scraps, () => Deserialize<CompressedScrap>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedRework)
            {
                return ApplyListChange(package.Reworks, () => Deserialize<CompressedRework>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                        change.EntityTypeID == RSEntityTypes.RSCompressedOrderUsage ||
                        change.EntityTypeID == RSEntityTypes.RSCompressedArticleUsage)
            {
                // All three entity types are deserialized as a producing-unit work time.
                return ApplyListChange(package.WorkTimes, () => Deserialize<CompressedProducingUnitWorkTime>(serializedEntity));
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap)
            {
                return ApplyNestedScrapChange(package, serializedEntity, false);
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedProducingUnitWorkTimeRework)
            {
                return ApplyNestedReworkChange(package, serializedEntity, false);
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit)
            {
                return ApplyNestedProducedUnitChange(package, serializedEntity, false);
            }
            else if (change.EntityTypeID == RSEntityTypes.RSCompressedProductionData)
            {
                // Production data is the only branch that also passes the change's instance ID.
                return ApplyProductionDataChange(package, change.EntityInstanceID, serializedEntity, false);
            }

            // An unrecognized entity type leaves the package untouched and reports no update.
            return false;
        }
    }
}
