/*
 * Applies incoming change records to model items that are already loaded, updating the existing
 * objects in place and raising property-changed notifications instead of replacing them.
 * UpdateLiveProductionData finds the work-time item that owns a production data change and copies
 * scalar values onto that item's existing ProductionData. ApplySnapshotToModelItem either lets a
 * compressed item apply the change itself, or deserializes the snapshot by entity type id and
 * copies it column by column, guided by the item's MetaEntity, into "_"-prefixed backing fields.
 * Values are matched by reflection, mostly case-insensitively, and only simple scalar types are
 * copied between nested objects.
 */
using System;
using System.Linq;
using System.Reflection;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        /// <summary>
        /// Applies a compressed production data change to the ProductionData of the loaded work time
        /// (searched in ProducingUnitWorkTimes, ArticleUsages and OrderUsages) so all bound views update.
        /// </summary>
        private void UpdateLiveProductionData(ChangeBase change)
        {
            string serializedChange;
            bool isDeleted;
            // When no snapshot can be unpacked from the change, it is ignored.
            if (!CompressedEntityChange.TryGetSnapshot(change, out serializedChange, out isDeleted))
                return;

            // The lookups run in order, work time, then article usage, then order usage, and the
            // first non-null result wins. Because the result is dynamic, ProductionData and
            // RaisePropertyChangedNoUpdate are bound at runtime against whichever type was found.
            dynamic liveWorkTime =
                dataModel.GetItem(RSEntityTypes.RSProducingUnitWorkTime, change.EntityInstanceID, false)
                ?? dataModel.GetItem(RSEntityTypes.RSArticleUsage, change.EntityInstanceID, false)
                ?? dataModel.GetItem(RSEntityTypes.RSOrderUsage, change.EntityInstanceID, false);

            if (liveWorkTime == null)
                return;

            if (isDeleted)
            {
                // A deletion clears the whole ProductionData reference rather than its values.
                liveWorkTime.ProductionData = null;
                liveWorkTime.RaisePropertyChangedNoUpdate("ProductionData");
                return;
            }

            // A non-deletion change only fills an already loaded ProductionData; none is created
            // here, so a change arriving before ProductionData is loaded is dropped.
            if (liveWorkTime.ProductionData == null)
                return;

            CompressedProductionData productionDataSource = Deserialize<CompressedProductionData>(serializedChange);
            // Copying into the existing object keeps its identity, so views bound to that instance
            // see the new values.
            CopyScalarPropertiesToLive(liveWorkTime.ProductionData, productionDataSource);
            liveWorkTime.RaisePropertyChangedNoUpdate("ProductionData");
        }

        private void ApplySnapshotToModelItem(IRSProxyItem item, ChangeBase change)
        {
            // Compressed items consume the raw change themselves, so no snapshot is unpacked for
            // them.
            if (item is CompressedBase)
            {
                item.UpdateWithChanges(change);
                return;
            }

            string serializedChange;
            bool isDeleted;
            if (!CompressedEntityChange.TryGetSnapshot(change, out serializedChange, out isDeleted))
                return;

            if (isDeleted)
            {
                // A deletion marks the item Disabled and leaves it in the model.
                item.Disabled = true;
                item.RaisePropertyChangedNoUpdate("Disabled");
                return;
            }

            object snapshot = DeserializeCompressedEntity(change.EntityTypeID, serializedChange);
            // Type ids that DeserializeCompressedEntity does not map return null, and the change
            // is then dropped.
            if (snapshot == null)
                return;

            CopyCompressedSourceToLiveItem(item, snapshot);
        }

        private static object DeserializeCompressedEntity(Guid compressedEntityTypeId, string serializedEntity)
        {
            // Several type ids share a class. Work time, article usage and order usage all use
            // CompressedProducingUnitWorkTime, the work-time scrap and rework ids reuse
            // CompressedScrap and CompressedRework, and produced unit shares
            // CompressedWorkTimeCycle with the work-time cycle id.
            if (compressedEntityTypeId == RSEntityTypes.RSCompressedStop)
                return Deserialize<CompressedStop>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedShiftInstance)
                return Deserialize<CompressedShiftInstance>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedShiftBreak)
                return Deserialize<CompressedShiftBreak>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedCycle)
                return Deserialize<CompressedCycle>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedScrap)
                return Deserialize<CompressedScrap>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedRework)
                return Deserialize<CompressedRework>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                compressedEntityTypeId == RSEntityTypes.RSCompressedArticleUsage ||
                compressedEntityTypeId == RSEntityTypes.RSCompressedOrderUsage)
            {
                return Deserialize<CompressedProducingUnitWorkTime>(serializedEntity);
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProductionData)
                return Deserialize<CompressedProductionData>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProductionOrder)
                return Deserialize<CompressedProductionOrder>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap)
                return Deserialize<CompressedScrap>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTimeRework)
                return Deserialize<CompressedRework>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit)
                return Deserialize<CompressedWorkTimeCycle>(serializedEntity);

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedWorkTimeCycle)
                return Deserialize<CompressedWorkTimeCycle>(serializedEntity);

            return null;
        }

        private void CopyCompressedSourceToLiveItem(IRSProxyItem item, object source)
        {
            if (item == null || source == null)
                return;

            // Nested ProductionData is copied before the metadata check, so it is updated even for
            // items without a MetaEntity.
            CopyNestedProductionDataToLive(item, source);

            if (item.MetaEntity == null || item.MetaEntity.Columns == null)
                return;

            // Calculated columns are skipped because their values are derived, not stored.
            foreach (RSMetaField field in item.MetaEntity.Columns.Values.Where(c => !c.IsCalculated))
            {
                // The column caption, with illegal characters removed, serves both as the source
                // property name, matched case-insensitively, and as the base of the live backing
                // field name.
                string propertyName = TypeHelper.RemoveIllegalChars(field.Caption);
                PropertyInfo sourceProperty = source.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (sourceProperty == null || !sourceProperty.CanRead)
                    continue;

                object sourceValue = sourceProperty.GetValue(source);
                // Nested compressed objects are never assigned to a field. ProductionData is the
                // one nested object that is handled, by CopyNestedProductionDataToLive above.
                if (sourceValue is CompressedBase)
                    continue;

                if (field.IsReference)
                {
                    // A reference column reads the sibling ID property, for example column "Order"
                    // reads "OrderID", and swaps in the live model item. An empty or unresolved id
                    // yields null, which is then written to the field.
                    PropertyInfo idProperty = source.GetType().GetProperty(propertyName + "ID", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (idProperty != null && idProperty.CanRead)
                        sourceValue = ResolveReferenceValue(idProperty.GetValue(source));
                }

                // A non-null value whose type does not fit the live member is skipped, while null
                // always passes.
                if (sourceValue != null && !CanAssignToLiveField(item, propertyName, sourceValue))
                    continue;

                // The backing field is written directly and the notification is raised separately,
                // using the same "_"+name convention that CanAssignToLiveField checks.
                TypeHelper.SetField(item, "_" + propertyName, sourceValue);
                item.RaisePropertyChangedNoUpdate(propertyName);
            }
        }

        private static void CopyNestedProductionDataToLive(IRSProxyItem item, object source)
        {
            // The lookup here is case-sensitive and public only, unlike the column matching.
            PropertyInfo sourcePd = source.GetType().GetProperty("ProductionData", BindingFlags.Public | BindingFlags.Instance);
            if (sourcePd == null)
                return;

            object sourcePdValue = sourcePd.GetValue(source, null);
            if (sourcePdValue == null)
                return;

            object livePd = TypeHelper.GetProperty(item, "ProductionData");
            if (livePd == null)
                return;

            CopyScalarPropertiesToLive(livePd, sourcePdValue);
        }

        private static bool CanAssignToLiveField(IRSProxyItem item, string propertyName, object value)
        {
            // A non-public backing field, found by exact name, decides first. Only when none
            // exists does the public property type decide, and when neither exists the value is
            // accepted.
            FieldInfo liveField = item.GetType().GetField("_" + propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (liveField != null)
                return liveField.FieldType.IsInstanceOfType(value) || value == null;

            PropertyInfo liveProperty = item.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return liveProperty == null || liveProperty.PropertyType.IsInstanceOfType(value) || value == null;
        }

        private IRSProxyItem ResolveReferenceValue(object referenceId)
        {
            if (referenceId == null)
                return null;

            // Guid.Empty is treated as no reference. An id of any other type resolves to null.
            if (referenceId is Guid)
            {
                Guid guid = (Guid)referenceId;
                return guid == Guid.Empty ? null : dataModel.GetItem(guid);
            }

            if (referenceId is Guid?)
            {
                Guid? guid = (Guid?)referenceId;
                return guid.HasValue && guid.Value != Guid.Empty ? dataModel.GetItem(guid.Value) : null;
            }

            return null;
        }

        private static void CopyScalarPropertiesToLive(object target, object source)
        {
            if (target == null || source == null)
                return;

            // Indexers are excluded, both sides must be scalar, and the target property is matched
            // case-insensitively.
            foreach (PropertyInfo sourceProperty in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!sourceProperty.CanRead || sourceProperty.GetIndexParameters().Length > 0 || !IsCopyableScalar(sourceProperty.PropertyType))
                    continue;

                PropertyInfo targetProperty = target.GetType().GetProperty(sourceProperty.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (targetProperty == null || !targetProperty.CanWrite || !IsCopyableScalar(targetProperty.PropertyType))
                    continue;

                // A failed write is swallowed for that property alone, so the rest of the
                // properties are still copied.
                try
                {
                    targetProperty.SetValue(target, sourceProperty.GetValue(source), null);
                }
                catch
                {
                    // Type mismatch or read-only/calculated property; skip.
                }
            }
        }

        private static bool IsCopyableScalar(Type type)
        {
            // Nullable types are unwrapped, so int? counts as int. Enums are not primitive, so
            // enum properties are never copied.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive ||
                   type == typeof(string) ||
                   type == typeof(decimal) ||
                   type == typeof(DateTime) ||
                   type == typeof(Guid) ||
                   type == typeof(TimeSpan);
        }

    }
}
