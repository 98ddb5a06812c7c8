/*
 * Merges and applies incoming compressed-entity sync changes to the stored data packages and to
 * entities already loaded in memory, and reads package contents for a time range.
 * ApplyCompressedEntityChange validates the change, infers a delete when there is no snapshot, and
 * fills in a missing entity type. It then either refreshes only the report model when this node is
 * not a server or main hub, or rewrites the matching package and refreshes both models. Changes
 * that were applied, were deletes, or touched a loaded entity are then reported to the registered
 * IDataStore as saved.
 */
namespace Library.DataProxy.Model
{
    using System;
    using System.Collections.Generic;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using Microsoft.Practices.Unity;

    public partial class DataPackagingService
    {
        /// <summary>
        /// Collects shifts and work times from every known package whose interval overlaps the
        /// range, with both ends exclusive: a package spanning 08:00–12:00 is skipped for a
        /// 12:00–16:00 query because IntervalEnd 12:00 &lt;= start 12:00. Each package's shifts
        /// come before its work times in the result.
        /// </summary>
        public List<IRSProxyItem> GetIntersectingIntervals(DateTime dataIntervalStart, DateTime dataIntervalEnd)
        {
            var retWt = new List<IRSProxyItem>();
            DataPackage retDataPackage = null;
            foreach (var item in GetKnownPackageProxies())
            {
                if (item.IntervalStart >= dataIntervalEnd
                    || item.IntervalEnd <= dataIntervalStart)
                {
                    continue;
                }

                // A cached package is used when present; otherwise the proxy's stored data is
                // deserialized, and this method does not put that result back into the cache.
                if (TryGetCachedPackage(item.ID, out retDataPackage) == false)
                {
                    retDataPackage = DataPackage.Deserialize(item.Data);
                }

                retWt.AddRange(retDataPackage.Shifts);
                retWt.AddRange(retDataPackage.WorkTimes);
            }
            return retWt;
        }

        public bool ApplyCompressedEntityChange(global::DataRepositoryShared.Syncronization.ChangeBase change)
        {
            // A null change or one that is not a compressed snapshot is rejected with false before
            // anything else, so nothing is reported as saved.
            if (change == null || !global::DataRepositoryShared.RSEntityTypes.IsCompressedSnapshotChange(change))
            {
                log.Warning(
                    "[DataPackagingService] Incoming change was not a compressed snapshot. EntityTypeID=" +
                    change?.EntityTypeID + ", EntityInstanceID=" + change?.EntityInstanceID,
                    nameof(ApplyCompressedEntityChange));
                return false;
            }

            // Without a snapshot the change can only be accepted as a delete, which is inferred
            // from a disabled NewEntity; serializedEntity is cleared so the later branches see no
            // snapshot.
            if (!global::DataRepositoryShared.CompressedEntityChange.TryGetSnapshot(change, out var serializedEntity, out var isDelete))
            {
                isDelete = change.NewEntity != null && change.NewEntity.Disabled;
                serializedEntity = null;

                if (!isDelete)
                {
                    log.Warning(
                        "[DataPackagingService] Compressed change had no snapshot and was not a delete. " +
                        "EntityTypeID=" + change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                        nameof(ApplyCompressedEntityChange));
                    return false;
                }
            }

            // A missing entity type is filled in from the change itself; when that lookup also
            // yields Guid.Empty the type stays empty and the change falls through to the interval
            // branch.
            if (change.EntityTypeID == Guid.Empty)
            {
                var resolvedEntityTypeId = global::DataRepositoryShared.CompressedEntityChange.GetEntityTypeId(change);
                if (resolvedEntityTypeId != Guid.Empty)
                {
                    change.EntityTypeID = resolvedEntityTypeId;
                }
            }

            var serverMode = ShouldUpdatePackageBlobs();
            log.Information(
                "[DataPackagingService] Received compressed change. " +
                "ServerMode=" + serverMode + ", " +
                "EntityTypeID=" + change.EntityTypeID + ", " +
                "EntityInstanceID=" + change.EntityInstanceID + ", " +
                "IsDelete=" + isDelete + ", " +
                "HasSnapshot=" + (!string.IsNullOrEmpty(serializedEntity)) + ", " +
                DescribeServerMode(),
                nameof(ApplyCompressedEntityChange));

            // Nodes that are neither a server nor a main hub do not rewrite package blobs and only
            // refresh what is already loaded.
            if (!serverMode)
            {
                return ApplyCompressedEntityChangeOnClient(change);
            }

            var packageUpdated = false;
            // Read before any in-memory update runs; it can be cleared inside the lambda if the
            // refresh fails.
            var entityLoadedInMemory = IsEntityLoadedInReportModel(change);

            // Every package rewrite and the in-memory refresh below run inside
            // RunWithoutChangeRegistration's scope.
            CompressedBase.RunWithoutChangeRegistration(() =>
            {
                if (change.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSCompressedProductionOrder)
                {
                    packageUpdated = ApplyProductionOrderChange(
                        change.EntityInstanceID,
                        serializedEntity,
                        isDelete);
                }
                else if (change.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSCompressedProductionData)
                {
                    packageUpdated = ApplyProductionDataPackageChange(
                        change.EntityInstanceID,
                        serializedEntity,
                        isDelete);
                }
                else
                {
                    // Any other entity type is placed by the producing unit and time interval read
                    // from its snapshot.
                    EntityInterval entityInterval = default(EntityInterval);
                    var hasInterval = false;
                    try
                    {
                        // An exception while reading the interval is caught and treated the same
                        // as having no interval, so a malformed snapshot leads to the delete or
                        // warning branch instead of aborting.
                        hasInterval = !string.IsNullOrEmpty(serializedEntity) &&
                                      TryGetIntervalFromSnapshot(change.EntityTypeID, serializedEntity, out entityInterval);
                    }
                    catch (Exception ex)
                    {
                        entityInterval = default(EntityInterval);
                        log.Error(
                            "[DataPackagingService] Failed to resolve interval from compressed snapshot. " +
                            "EntityTypeID=" + change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                            ex,
                            nameof(ApplyCompressedEntityChange));
                    }

                    if (hasInterval)
                    {
                        log.Information(
                            "[DataPackagingService] Resolved interval for compressed change. " +
                            "Snapshot treated as UTC, converted to RSDateTime timezone " +
                            CompressedBase.GetRsDateTimeTimeZone().Id + ". " +
                            "ProducingUnit=" + entityInterval.ProducingUnitId +
                            ", Interval=" + entityInterval.Start.ToString("o") + " Kind=" + entityInterval.Start.Kind +
                            " - " + entityInterval.End.ToString("o") + " Kind=" + entityInterval.End.Kind,
                            nameof(ApplyCompressedEntityChange));

                        packageUpdated = ApplyIntervalEntityChange(
                            change,
                            serializedEntity,
                            isDelete,
                            entityInterval);
                    }
                    else if (isDelete)
                    {
                        log.Information(
                            "[DataPackagingService] Delete without snapshot, searching packages by entity id " +
                            change.EntityInstanceID,
                            nameof(ApplyCompressedEntityChange));
                        // A delete whose snapshot is missing or unreadable is still applied with a
                        // default interval, since none could be read from the snapshot.
                        packageUpdated = ApplyIntervalEntityChange(
                            change,
                            serializedEntity,
                            true,
                            default(EntityInterval));
                    }
                    else
                    {
                        // A non-delete whose interval cannot be resolved updates no package, but
                        // the in-memory refresh below still runs.
                        log.Warning(
                            "[DataPackagingService] Could not resolve an interval from the compressed snapshot. " +
                            "EntityTypeID=" + change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                            nameof(ApplyCompressedEntityChange));
                    }
                }

                // Runs after package processing in every branch; a failure here is logged and the
                // entity no longer counts as refreshed, so a package rewrite that already succeeded
                // is still reported.
                try
                {
                    UpdateLoadedInMemoryEntities(change, true);
                }
                catch (Exception ex)
                {
                    log.Error(
                        "[DataPackagingService] Package processing finished but in-memory update failed. " +
                        "EntityTypeID=" + change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                        ex,
                        nameof(ApplyCompressedEntityChange));
                    entityLoadedInMemory = false;
                }
            });

            if (packageUpdated)
            {
                log.Information(
                    "[DataPackagingService] Package update completed. " +
                    "EntityTypeID=" + change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                    nameof(ApplyCompressedEntityChange));
            }
            else
            {
                log.Warning(
                    "[DataPackagingService] No RSDataPackage was updated for compressed change. EntityTypeID=" +
                    change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                    nameof(ApplyCompressedEntityChange));
            }

            // Deletes always succeed, even when no package held the entity; for example, a
            // non-delete change with no resolvable interval for an entity not loaded in memory
            // yields false and is not reported as saved.
            var result = packageUpdated || isDelete || entityLoadedInMemory;
            if (result)
            {
                ReportCompressedChangeSaved(change);
            }

            return result;
        }
        
        /// <summary>
        /// Marks one change as saved in the registered IDataStore. A null change or an empty Id is
        /// skipped, a missing IDataStore registration is silently ignored, and any failure is
        /// logged without being rethrown, so the caller's result is unaffected.
        /// </summary>
        private void ReportCompressedChangeSaved(global::DataRepositoryShared.Syncronization.ChangeBase change)
        {
            if (change == null || change.Id == Guid.Empty)
            {
                return;
            }

            try
            {
                var environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
                if (environment?.Container?.IsRegistered<global::DataRepositoryShared.Syncronization.IDataStore>() != true)
                {
                    return;
                }

                var dataStore = environment.Container.Resolve<global::DataRepositoryShared.Syncronization.IDataStore>();
                dataStore.ReportSavedChanges(new List<Guid> { change.Id });
            }
            catch (Exception ex)
            {
                log.Error(
                    "[DataPackagingService] Failed to mark compressed change as saved. " +
                    "EntityTypeID=" + change.EntityTypeID + ", EntityInstanceID=" + change.EntityInstanceID,
                    ex,
                    nameof(ReportCompressedChangeSaved));
            }
        }

        /// <summary>
        /// Always returns true, so the caller reports the change as saved even when the refresh
        /// fails. When the entity is not loaded there is nothing to update. Only the report model
        /// is refreshed on this path; the data model is left alone.
        /// </summary>
        private bool ApplyCompressedEntityChangeOnClient(global::DataRepositoryShared.Syncronization.ChangeBase change)
        {
            if (!IsEntityLoadedInReportModel(change))
            {
                return true;
            }

            try
            {
                CompressedBase.RunWithoutChangeRegistration(() =>
                {
                    UpdateLoadedInMemoryEntities(change, false);
                });
            }
            catch (Exception ex)
            {
                log.Error(
                    "[DataPackagingService] Client in-memory update failed. EntityTypeID=" + change.EntityTypeID +
                    ", EntityInstanceID=" + change.EntityInstanceID,
                    ex,
                    nameof(ApplyCompressedEntityChangeOnClient));

                // On failure the delete flag is read again from the snapshot, and a deleted or
                // disabled entity is removed from the report model so it does not stay visible
                // after the failed update.
                global::DataRepositoryShared.CompressedEntityChange.TryGetSnapshot(change, out var __, out var deleteRequested);
                if (deleteRequested || change.NewEntity?.Disabled == true)
                {
                    var reportEntity = FindReportModelEntity(change);
                    if (reportEntity != null)
                    {
                        reportModel.RemoveItem(reportEntity);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Refreshes the report model entity first and then, only when updateDataModel is true (the
        /// server path), the data model entity.
        /// </summary>
        private void UpdateLoadedInMemoryEntities(global::DataRepositoryShared.Syncronization.ChangeBase change, bool updateDataModel)
        {
            UpdateReportModelEntity(change);

            if (updateDataModel)
            {
                UpdateDataModelEntity(change);
            }
        }

        /// <summary>
        /// Decides whether this node rewrites package blobs: false without an environment, true on
        /// a server, and otherwise true only when an IDataStore is registered and reports itself as
        /// main hub.
        /// </summary>
        private bool ShouldUpdatePackageBlobs()
        {
            var environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            if (environment == null)
            {
                return false;
            }

            if (environment.IsServer)
            {
                return true;
            }
            
            if (environment.Container?.IsRegistered<global::DataRepositoryShared.Syncronization.IDataStore>() != true)
            {
                return false;
            }

            var dataStore = environment.Container.Resolve<global::DataRepositoryShared.Syncronization.IDataStore>();
            return dataStore.IsMainHub;
        }

        /// <summary>
        /// Builds a diagnostic string from the same checks as ShouldUpdatePackageBlobs, such as
        /// "IsServer=False, IDataStoreRegistered=True, IsMainHub=True". IsMainHub is reported as
        /// false when no data store is registered.
        /// </summary>
        private static string DescribeServerMode()
        {
            var environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            if (environment == null)
            {
                return "Environment.Current=null";
            }

            var dataStoreRegistered = environment.Container?.IsRegistered<global::DataRepositoryShared.Syncronization.IDataStore>() == true;
            var isMainHub = false;
            if (dataStoreRegistered)
            {
                var dataStore = environment.Container.Resolve<global::DataRepositoryShared.Syncronization.IDataStore>();
                isMainHub = dataStore.IsMainHub;
            }

            return "IsServer=" + environment.IsServer +
                   ", IDataStoreRegistered=" + dataStoreRegistered +
                   ", IsMainHub=" + isMainHub;
        }

        /// <summary>
        /// True when FindReportModelEntity locates an entity for the change in the report model.
        /// </summary>
        private bool IsEntityLoadedInReportModel(global::DataRepositoryShared.Syncronization.ChangeBase change)
        {
            return FindReportModelEntity(change) != null;
        }
    }
}
