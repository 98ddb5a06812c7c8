/*
 * Applies one interval-scoped entity change, as an update or a delete, to each package that
 * GetCandidatePackageEntities picks for the entity type, instance and interval. Each candidate is
 * passed to ApplyChangeToPackageEntity on its own, so an exception in one package is logged and
 * the loop moves on to the rest. The result tells whether at least one package actually changed.
 */
using DataRepositoryShared.Syncronization;
using System;
using System.Security.Cryptography.X509Certificates;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        private bool ApplyIntervalEntityChange(ChangeBase change, string serializedEntity, bool isDelete, EntityInterval newInterval)
        {
            var candidatePackages = GetCandidatePackageEntities(change.EntityTypeID, change.EntityInstanceID, newInterval);
            log.Information($"[DataPackagingService] Found {candidatePackages.Count} candidate packages for EntityInstanceID={change.EntityInstanceID}, ProducingUnit={newInterval.ProducingUnitId}, Interval={newInterval.Start} - {newInterval.End}, Action={(isDelete ? "Delete" : "Update")}", nameof(ApplyIntervalEntityChange));

            // With no candidates, no package is touched and the call reports false.
            if (candidatePackages.Count == 0)
            {
                log.Warning("[DataPackagingService] No matching packages found for EntityInstanceID=" + change.EntityInstanceID + ", EntityTypeID=" + change.EntityTypeID,
                            nameof(ApplyIntervalEntityChange));
                return false;
            }

            var isAnyChange = false;
            // Packages are handled as dynamic, so ID, IntervalStart and IntervalEnd are bound only
            // at run time.
            foreach (dynamic package in candidatePackages)
            {
                log.Information($"[DataPackagingService] Updating package {package.ID} Interval={package.IntervalStart} - {package.IntervalEnd} for EntityInstanceID={change.EntityInstanceID} Action={(isDelete ? "Delete" : "Update")}");
                try
                {         
                    if (ApplyChangeToPackageEntity(package, change, serializedEntity, isDelete,newInterval))
                    {         
                        log.Information($"[DataPackagingService] Successfully updated package {package.ID} for EntityInstanceID={change.EntityInstanceID}");
                        // A single changed package is enough for the call to return true; for
                        // example, three candidates with only one updated still return true.
                        isAnyChange = true;
                    }
                    else
                    {
                        log.Warning($"[DataPackagingService] Package {package.ID} was a candidate but was not changed for EntityInstanceID={change.EntityInstanceID}");
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged and swallowed so later packages are still tried, and a
                    // failed package leaves isAnyChange as it was.
                    log.Error($"[DataPackagingService] Failed to update package {package.ID} for EntityInstanceID={change.EntityInstanceID}", ex);
                }
            }
            return isAnyChange;
        }
    }
}
