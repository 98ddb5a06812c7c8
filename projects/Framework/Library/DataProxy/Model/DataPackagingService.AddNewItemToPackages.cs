/*
 * Folds a newly received proxy item into each stored data package whose producing unit and time
 * interval it intersects. Items that are null, disabled, already compressed, packages themselves,
 * handled as live nested items, not packable, or without a valid interval are dropped early. For
 * each matching package entity, the package comes from the cache or is deserialized from its Data
 * text. Then an existing packed stop is updated, the item is found to be present already, or it is
 * copied in, and changed packages are saved back. An exception in one package is logged and the
 * loop moves on to the next.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        private void AddNewItemToAffectedPackages(IRSProxyItem item)
        {
            if (item == null ||
                item.Disabled ||
                item is CompressedBase)
            {
                return;
            }

            // Package entities are never packed into packages, whether the match is on the entity
            // type or the base type.
            if (item.EntityTypeID == RSEntityTypes.RSDataPackage ||
                item.BaseTypeID == RSEntityTypes.RSDataPackage)
            {
                return;
            }

            // When the live nested item helper reports success, the interval-based path below is
            // skipped entirely.
            if (TryAddLiveNestedItemToPackages(item))
            {
                return;
            }

            Guid compressedType;
            if (!TryGetPackableCompressedType(item, out compressedType))
            {
                return;
            }

            EntityInterval interval;
            if (!TryGetIntervalFromLiveItem(item, out interval) ||
                !interval.IsValid)
            {
                return;
            }

            // The result is materialized once so it can be counted for the log and then iterated.
            List<object> matchingPackages = FindMatchingPackageEntities(interval.ProducingUnitId, interval.Start, interval.End).ToList();
            log.Information("[DataPackagingService] New packable item received. EntityTypeID=" + item.EntityTypeID +
                            ", ID=" + item.ID +
                            ", CompressedType=" + compressedType +
                            ", ProducingUnit=" + interval.ProducingUnitId +
                            ", Interval=" + interval.Start + " - " + interval.End +
                            ", MatchingPackages=" + matchingPackages.Count,
                            "AddNewItemToAffectedPackages");

            if (matchingPackages.Count == 0)
            {
                log.Warning("[DataPackagingService] No packages intersect the new item. EntityTypeID=" + item.EntityTypeID + ", ID=" + item.ID, "AddNewItemToAffectedPackages");
                return;
            }

            // The entities arrive as object, so ID, Data, IntervalStart and IntervalEnd are
            // resolved at runtime through dynamic.
            foreach (dynamic packageEntity in matchingPackages)
            {
                log.Information("[DataPackagingService] Adding new item " + item.ID + " to package " + packageEntity.ID +
                                " Interval=" + packageEntity.IntervalStart + " - " + packageEntity.IntervalEnd);

                try
                {
                    DataPackage package;
                    if (!TryGetCachedPackage(packageEntity.ID, out package))
                    {
                        // This is reached only on a cache miss, and an entity with null or empty
                        // Data has nothing to deserialize.
                        if (string.IsNullOrEmpty((string)packageEntity.Data))
                        {
                            this.log.Warning("[DataPackagingService] Package " + packageEntity.ID + " has empty Data and was skipped.");
                            continue;
                        }

                        package = DataPackage.Deserialize((string)packageEntity.Data);
                    }

                    // Updated means an existing packed stop changed, so the package is
                    // re-initialized before saving and no copy is made.
                    PackedStopMatch packedMatch = TryUpdatePackedStop(package, item, compressedType);
                    if (packedMatch == PackedStopMatch.Updated)
                    {
                        package.Initialize();
                        this.SavePackageEntity(packageEntity, package);
                        this.log.Information("[DataPackagingService] Updated packed stop " + item.ID + " in package " + packageEntity.ID + ".");
                        continue;
                    }

                    // Either check means the item is already present, so nothing is written and
                    // duplicates stay out.
                    if (packedMatch == PackedStopMatch.Unchanged || PackageContainsEntity(package, compressedType, item.ID))
                    {
                        this.log.Information("[DataPackagingService] Package " + packageEntity.ID + " already contains item " + item.ID + ".");
                        continue;
                    }

                    bool added = false;
                    // The delegate writes its result through the captured variable added, which is
                    // read after the call returns.
                    CompressedBase.RunWithoutChangeRegistration(delegate ()
                    {
                        added = PackageWriter.CopyIntoPackage(package, compressedType, item);
                    });

                    if (!added)
                    {
                        this.log.Warning("[DataPackagingService] Failed to convert new item " + item.ID + " into package " + packageEntity.ID + ".");
                        continue;
                    }

                    this.SavePackageEntity(packageEntity, package);
                    this.log.Information("[DataPackagingService] Successfully added item " + item.ID + " to package " + packageEntity.ID + ".");
                }
                catch (Exception ex)
                {
                    // The catch is inside the loop, so a failure in one package still lets the
                    // remaining packages be processed.
                    this.log.Error("[DataPackagingService] Failed to add item " + item.ID + " to package " + packageEntity.ID, ex);
                }
            }
        }
    }
}
