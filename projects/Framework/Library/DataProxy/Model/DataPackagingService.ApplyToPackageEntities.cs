/*
 * Applies a change to one entity onto the stored data packages. Each package entity's Data text is
 * read through dynamic access and deserialized. A helper then modifies the package, which is
 * written back with SavePackageEntity. Production-data changes go to the package entities returned
 * by FindPackageEntitiesContainingEntity. Production-order changes scan every known package proxy.
 * Each routine reports whether at least one package was saved.
 */
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        private bool ApplyProductionDataPackageChange(Guid workTimeId, string serializedEntity, bool isDelete)
        {
            // This becomes true once any package is saved, and the loop keeps going so that every
            // matching package gets updated.
            bool applied = false;
            foreach (var packageEntity in FindPackageEntitiesContainingEntity(RSEntityTypes.RSCompressedProductionData, workTimeId))
            {
                DataPackage package = LoadPackageFromData(packageEntity);
                // A null package means its Data was empty. A false result from
                // ApplyProductionDataChange leaves the package unsaved.
                if (package == null || !ApplyProductionDataChange(package, workTimeId, serializedEntity, isDelete))
                    continue;

                package.Initialize();
                SavePackageEntity(packageEntity, package);
                applied = true;
            }

            return applied;
        }

        private bool ApplyProductionOrderChange(Guid orderId, string serializedEntity, bool isDelete)
        {
            bool applied = false;
            foreach (var packageProxy in GetKnownPackageProxies())
            {
                DataPackage package = LoadPackageFromData(packageProxy);
                if (package == null)
                    continue;

                // Work times with a null Order are skipped. The order helper runs only when some
                // work time's order ID equals orderId.
                if (package.WorkTimes.Any(workTime => workTime.Order != null && workTime.Order.ID == orderId)
                    && ApplyProductionOrderToPackage(package, orderId, serializedEntity, isDelete))
                {
                    SavePackageEntity(packageProxy, package);
                    applied = true;
                }
            }

            return applied;
        }

        private List<object> GetCandidatePackageEntities(Guid compressedEntityTypeId, Guid entityInstanceId, EntityInterval newInterval)
        {
            HashSet<Guid> processedIds = new HashSet<Guid>();
            List<object> candidates = new List<object>();

            // Interval matches are added first, so they come before the lookup results in the
            // candidate list. An invalid interval adds nothing here.
            if (newInterval.IsValid)
            {
                foreach (var packageEntity in FindMatchingPackageEntities(newInterval.ProducingUnitId, newInterval.Start, newInterval.End))
                    AddCandidatePackage(candidates, processedIds, packageEntity);
            }

            foreach (var packageEntity in FindPackageEntitiesContainingEntity(compressedEntityTypeId, entityInstanceId))
                AddCandidatePackage(candidates, processedIds, packageEntity);

            return candidates;
        }

        private static void AddCandidatePackage(List<object> candidates, HashSet<Guid> packageIds, dynamic packageProxy)
        {
            // HashSet.Add returns false for an ID it has already seen, so a package returned by
            // both lookups is listed once.
            if (packageIds.Add(packageProxy.ID))
                candidates.Add(packageProxy);
        }

        private static DataPackage LoadPackageFromData(object packageProxy)
        {
            if (packageProxy == null)
                return null;

            dynamic packageEntity = packageProxy;
            string serializedPackage = (string)packageEntity.Data;
            // Null or empty Data returns null instead of being deserialized, and callers skip such
            // packages.
            if (string.IsNullOrEmpty(serializedPackage))
                return null;

            return DataPackage.Deserialize(serializedPackage);
        }

        private bool ApplyChangeToPackageEntity(dynamic packageProxy, ChangeBase change, string serializedEntity, bool isDelete, EntityInterval newInterval)
        {
            DateTime packageIntervalStart = packageProxy.IntervalStart;
            DateTime packageIntervalEnd = packageProxy.IntervalEnd;
            DataPackage package = LoadPackageFromData(packageProxy);
            if (package == null)
                return false;

            bool packageContainsEntity = PackageContainsEntity(package, change.EntityTypeID, change.EntityInstanceID);
            // The entity belongs in this package only when this is not a delete, the new interval
            // is valid and it overlaps the package's bounds. For example, an interval moved wholly
            // outside the package range gives false here and takes the removal branch.
            bool shouldContainAfterChange = !isDelete && newInterval.IsValid && newInterval.Intersects(packageIntervalStart, packageIntervalEnd);

            if (isDelete || !shouldContainAfterChange)
            {
                // With nothing to remove, this returns false and nothing is saved.
                if (!packageContainsEntity)
                    return false;

                if (!RemoveEntityFromPackage(package, change))
                    return false;
            }
            else
            {
                // The entity is applied whether or not the package already contained it.
                if (!ApplyEntityToPackage(package, change, serializedEntity))
                    return false;
            }

            package.Initialize();
            // The save happens only after a successful removal or apply, and true tells the caller
            // that this package changed.
            SavePackageEntity(packageProxy, package);
            return true;
        }
    }
}
