/*
 * Chooses which instance of a data package proxy should be saved. Also applies a change's snapshot
 * to an entity already held in the report model, then removes it from that model or re-adds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        #region Packaging proxy resolution

        private object ResolvePackageProxyForSave(dynamic packageProxy)
        {
            // An enabled proxy that the data model already contains is used as it is.
            if (packageProxy != null && !packageProxy.Disabled && dataModel.ContainsItem((IRSProxyItem)packageProxy))
                return packageProxy;

            // Otherwise the proxy's producing unit is searched for a package with the same ID. If
            // there is none, the original proxy is returned, which may be null.
            var packageUnit = packageProxy?.ProducingUnit;
            if (packageUnit != null)
            {
                IRSProxyItem cachedExternal = ((RSReferenceCollectionBase)packageUnit.DataPackages)
                    .FirstOrDefault(x => x.ID == packageProxy.ID);
                if (cachedExternal != null)
                    return cachedExternal;
            }

            return packageProxy;
        }

        #endregion

        #region Report model entity updates

        private void UpdateReportModelEntity(ChangeBase change)
        {
            var existing = FindReportModelEntity(change);
            if (existing == null)
                return;

            string snapshot;
            bool removeFromModel;
            CompressedEntityChange.TryGetSnapshot(change, out snapshot, out removeFromModel);
            try
            {
                ApplySnapshotToModelItem(existing, change);
            }
            catch (Exception ex)
            {
                log.Error(
                    "[DataPackagingService] Failed to apply snapshot to loaded item. EntityTypeID=" + change.EntityTypeID +
                    ", EntityInstanceID=" + change.EntityInstanceID,
                    ex,
                    "UpdateReportModelEntity"
                );
                // A failed snapshot is logged. It is rethrown only when the item would stay in the
                // model, so a removal still goes ahead.
                if (!removeFromModel)
                    throw;
            }

            if (removeFromModel)
                reportModel.RemoveItem(existing);
            else
                reportModel.AddItem(existing, true, false);
        }

        #endregion
    }
}
