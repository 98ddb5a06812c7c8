/*
 * Resolves the proxy item that a change refers to, in either the report model or the data model.
 * Both lookups convert the compressed entity type to its plain type and try a direct match by type
 * and instance ID. When that misses, they fall back to broader searches, ending with a search of
 * nested compressed items.
 */
using System;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        #region Report model entity lookup

        private IRSProxyItem FindReportModelEntity(ChangeBase change)
        {
            var typeId = RSEntityTypes.FromCompressedEntityType(change.EntityTypeID);
            var found = reportModel.GetItem(typeId, change.EntityInstanceID) as IRSProxyItem;

            // For any work-time related type, a miss is retried with the same instance ID as an
            // article usage, then an order usage, then a producing-unit work time, and the first
            // hit is used.
            if (found == null && IsWorkTimeLookupType(change.EntityTypeID, typeId))
            {
                found = reportModel.GetItem(RSEntityTypes.RSArticleUsage, change.EntityInstanceID) as IRSProxyItem
                     ?? reportModel.GetItem(RSEntityTypes.RSOrderUsage, change.EntityInstanceID) as IRSProxyItem
                     ?? reportModel.GetItem(RSEntityTypes.RSProducingUnitWorkTime, change.EntityInstanceID) as IRSProxyItem;
            }

            if (found == null)
                found = FindNestedCompressedItem(change.EntityInstanceID, typeId);

            // If a production-data change resolved to a CompressedProducingUnitWorkTime, its
            // ProductionData is returned instead when set; otherwise the work-time item itself is
            // returned.
            var inner = found as CompressedProducingUnitWorkTime;
            if (inner != null && (typeId == RSEntityTypes.RSPulseProductionData || typeId == RSEntityTypes.RSProductionData))
            {
                if (inner.ProductionData != null)
                    return inner.ProductionData;
            }

            return found;
        }

        /// <summary>
        /// True when either the compressed type or its converted type is one of the work-time
        /// related types listed.
        /// </summary>
        private static bool IsWorkTimeLookupType(Guid compressedEntityTypeId, Guid entityTypeId)
        {
            return compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTime
                || compressedEntityTypeId == RSEntityTypes.RSCompressedArticleUsage
                || compressedEntityTypeId == RSEntityTypes.RSCompressedOrderUsage
                || compressedEntityTypeId == RSEntityTypes.RSCompressedProductionData
                || entityTypeId == RSEntityTypes.RSProducingUnitWorkTime
                || entityTypeId == RSEntityTypes.RSArticleUsage
                || entityTypeId == RSEntityTypes.RSOrderUsage
                || entityTypeId == RSEntityTypes.RSPulseProductionData
                || entityTypeId == RSEntityTypes.RSProductionData;
        }

        #endregion

        #region Data model entity lookup

        private IRSProxyItem FindDataModelEntity(ChangeBase change)
        {
            var typeId = RSEntityTypes.FromCompressedEntityType(change.EntityTypeID);
            // Tries a typed lookup first, then an ID-only lookup, then the nested search.
            var found = dataModel.GetItem(typeId, change.EntityInstanceID, false) ?? dataModel.GetItem(change.EntityInstanceID);
            if (found == null)
                found = FindNestedDataModelItem(change.EntityInstanceID, typeId);

            return found;
        }

        #endregion
    }
}
