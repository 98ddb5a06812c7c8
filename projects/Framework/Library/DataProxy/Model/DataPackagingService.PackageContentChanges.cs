/*
 * Applies single change records to an in-memory DataPackage and answers questions about a
 * package's contents. An entity type GUID on each change picks the list to work on: a top-level
 * list such as Stops or Shifts, or a list nested inside each work time. Removal, upsert and lookup
 * are done by instance ID. Entity snapshots arrive as Base64 protobuf strings and all go through
 * Deserialize, which also converts their date/times. The interval helpers turn a snapshot into a
 * producing-unit time span, and that span counts as usable only when a producing unit ID is known.
 */
using ProtoBuf;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Service responsible for packaging and unpackaging data for remote synchronization
    /// </summary>
    public partial class DataPackagingService
    {
        // Cache of DataPackages

        private static bool RemoveEntityFromPackage(DataPackage package, ChangeBase change)
        {
            // Dispatches on the change's entity type and returns true only if something was
            // removed or cleared; an unknown type returns false and leaves the package unchanged.
            Guid entityType = change.EntityTypeID;

            if (entityType == RSEntityTypes.RSCompressedStop) {
                // RemoveFromList returns false rather than throwing when the package list is null.
                return RemoveFromList(package.Stops, change.EntityInstanceID);
            }

            if (entityType == RSEntityTypes.RSCompressedShiftInstance) {
                return RemoveFromList(package.Shifts, change.EntityInstanceID);
            }

            if (entityType == RSEntityTypes.RSCompressedShiftBreak) {
                return RemoveFromList(package.Breaks, change.EntityInstanceID);
            }

            if (entityType == RSEntityTypes.RSCompressedCycle) {
                return RemoveFromList(package.Cycles, change.EntityInstanceID);
            }

            if (entityType == RSEntityTypes.RSCompressedScrap) {
                // Scrap is looked up in the top-level Scraps list first, and the nested lists are
                // searched only if that fails. For example, if the ID is found in package.Scraps,
                // no work time's scrap list is touched, even if it holds the same ID.
                if (!RemoveFromList(package.Scraps, change.EntityInstanceID))
                    return RemoveNestedFromWorkTimes(package, change.EntityInstanceID, (wt) => wt.ProducingUnitWorkTimeScraps);
                return true;
            }

            if (entityType == RSEntityTypes.RSCompressedRework) {
                if (!RemoveFromList(package.Reworks, change.EntityInstanceID))
                    return RemoveNestedFromWorkTimes(package, change.EntityInstanceID, (wt) => wt.ProducingUnitWorkTimeReworks);
                return true;
            }

            // Work times, order usages and article usages are all stored as entries of WorkTimes,
            // so all three are removed by the same ID match.
            if (entityType == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                entityType == RSEntityTypes.RSCompressedOrderUsage ||
                entityType == RSEntityTypes.RSCompressedArticleUsage) {
                return RemoveFromList(package.WorkTimes, change.EntityInstanceID);
            }

            if (entityType == RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap) {
                return RemoveNestedFromWorkTimes(package, change.EntityInstanceID, (wt) => wt.ProducingUnitWorkTimeScraps);
            }

            if (entityType == RSEntityTypes.RSCompressedProducingUnitWorkTimeRework) {
                return RemoveNestedFromWorkTimes(package, change.EntityInstanceID, (wt) => wt.ProducingUnitWorkTimeReworks);
            }

            // Produced units and work-time cycles share the ProducingUnitWorkTimeProducedUnits
            // list.
            if (entityType == RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit ||
                entityType == RSEntityTypes.RSCompressedWorkTimeCycle) {
                return RemoveNestedFromWorkTimes(package, change.EntityInstanceID, (wt) => wt.ProducingUnitWorkTimeProducedUnits);
            }

            if (entityType == RSEntityTypes.RSCompressedProductionData) {
                // Production data has no list of its own: its instance ID is the owning work
                // time's ID, and removing it clears that work time's ProductionData. The call
                // returns false if no such work time exists.
                return ApplyProductionDataChange(package, change.EntityInstanceID, null, true);
            }

            return false;
        }

        private static bool RemoveFromList<T>(List<T> list, Guid entityInstanceId) where T : CompressedBase
        {
            if (list == null)
                return false;

            // FindIndex stops at the first match, so any later duplicate with the same ID stays in
            // the list.
            int index = list.FindIndex(x => x.ID == entityInstanceId);
            if (index < 0)
                return false;

            list.RemoveAt(index);
            return true;
        }

        private static bool RemoveNestedFromWorkTimes<T>(
            DataPackage package,
            Guid entityInstanceId,
            Func<CompressedProducingUnitWorkTime, List<T>> getList) where T : CompressedBase
        {
            bool removed = false;

            // Unlike the top-level removal, this visits every work time and removes the first
            // match from each. An ID that appears under several work times is removed from all of
            // them, and the method reports true if at least one was removed.
            foreach (var workTime in package.WorkTimes) {
                var list = getList(workTime);
                int index = list.FindIndex(x => x.ID == entityInstanceId);
                if (index < 0)
                    continue;

                list.RemoveAt(index);
                removed = true;
            }

            return removed;
        }

        private static bool ApplyProductionDataChange(DataPackage package, Guid workTimeId, string serializedEntity, bool isDelete)
        {
            var workTime = package.WorkTimes.FirstOrDefault(x => x.ID == workTimeId);
            if (workTime == null)
                return false;

            // On delete the serialized text is never read, so callers may pass null, as
            // RemoveEntityFromPackage does.
            if (isDelete) {
                workTime.ProductionData = null;
            }
            else {
                var productionData = Deserialize<CompressedProductionData>(serializedEntity);
                // The deserialized object is linked to its work time through SetParent before it
                // replaces any earlier production data.
                productionData.SetParent(workTime);
                workTime.ProductionData = productionData;
            }

            return true;
        }

        private static bool ApplyNestedScrapChange(DataPackage package, string serializedEntity, bool isDelete)
        {
            // The snapshot is deserialized even for a delete, because its ID is what locates the
            // entry to remove.
            var scrap = Deserialize<CompressedScrap>(serializedEntity);
            return ApplyNestedListChange(
                package,
                scrap,
                (workTime) => workTime.ProducingUnitWorkTimeScraps,
                isDelete);
        }

        private static bool ApplyNestedReworkChange(DataPackage package, string serializedEntity, bool isDelete)
        {
            var rework = Deserialize<CompressedRework>(serializedEntity);
            return ApplyNestedListChange(
                package,
                rework,
                (workTime) => workTime.ProducingUnitWorkTimeReworks,
                isDelete);
        }

        private static bool ApplyNestedProducedUnitChange(DataPackage package, string serializedEntity, bool isDelete)
        {
            // Produced units are carried as CompressedWorkTimeCycle snapshots.
            var producedUnit = Deserialize<CompressedWorkTimeCycle>(serializedEntity);
            return ApplyNestedListChange(
                package,
                producedUnit,
                (workTime) => workTime.ProducingUnitWorkTimeProducedUnits,
                isDelete);
        }

        private static bool ApplyNestedListChange<T>(
            DataPackage package,
            T entity,
            Func<CompressedProducingUnitWorkTime, List<T>> getList,
            bool isDelete) where T : CompressedBase
        {
            bool changed = false;
            // The producing unit is read once by reflection and is used only when the entity has
            // to be added as new.
            Guid producingUnitId = TryGetProducingUnitId(entity);

            // First pass: the entry with the same ID is replaced in place (keeping its position)
            // or removed, in every work time that holds it.
            foreach (var workTime in package.WorkTimes) {
                var list = getList(workTime);
                int index = list.FindIndex(x => x.ID == entity.ID);
                if (index < 0)
                    continue;

                if (isDelete) {
                    list.RemoveAt(index);
                }
                else {
                    list[index] = entity;
                }

                changed = true;
            }

            // The entity is added only for an upsert that matched nothing; a delete of an absent
            // entity just returns false.
            if (!changed && !isDelete) {
                foreach (var workTime in package.WorkTimes) {
                    // With no usable producing unit ID, the first work time takes the entity. For
                    // example, take a scrap for unit P and work times A (unit Q), B (unit P) and C
                    // (unit P): it is added to B only. If no work time matches, it is not stored
                    // and the result is false.
                    if (producingUnitId != Guid.Empty && workTime.ProducingUnitID != producingUnitId)
                        continue;

                    getList(workTime).Add(entity);
                    changed = true;
                    break;
                }
            }

            return changed;
        }

        private static Guid TryGetProducingUnitId(CompressedBase entity)
        {
            // Returns Guid.Empty for a null entity, for a type without a ProducingUnitID property,
            // or for a property whose type is not exactly Guid; a Guid? property therefore also
            // yields Empty.
            var prop = entity?.GetType().GetProperty("ProducingUnitID");
            if (prop == null || prop.PropertyType != typeof(Guid))
                return Guid.Empty;

            return (Guid)prop.GetValue(entity, null);
        }

        /// <summary>
        /// Upsert into a top-level list. Deserialization is deferred through the delegate, so
        /// nothing is decoded when the list is null. The result is true for both replace and add.
        /// </summary>
        private static bool ApplyListChange<T>(List<T> list, Func<T> deserialize) where T : CompressedBase
        {
            if (list == null)
                return false;

            var entity = deserialize();
            int index = list.FindIndex(x => x.ID == entity.ID);
            if (index >= 0) {
                list[index] = entity;
            }
            else {
                list.Add(entity);
            }

            return true;
        }

        private static bool PackageContainsEntity(DataPackage package, Guid compressedEntityTypeId, Guid entityInstanceId)
        {
            // An empty instance ID never counts as contained, whatever the type.
            if (entityInstanceId == Guid.Empty)
                return false;

            switch (compressedEntityTypeId) {
                case Guid id when id == RSEntityTypes.RSCompressedStop:
                    return package.Stops.Any(x => x.ID == entityInstanceId);
                case Guid id when id == RSEntityTypes.RSCompressedShiftInstance:
                    return package.Shifts.Any(x => x.ID == entityInstanceId);
                case Guid id when id == RSEntityTypes.RSCompressedShiftBreak:
                    return package.Breaks.Any(x => x.ID == entityInstanceId);
                case Guid id when id == RSEntityTypes.RSCompressedCycle:
                    return package.Cycles.Any(x => x.ID == entityInstanceId);
                // Work-time cycles are looked for only among the nested produced units, not in the
                // top-level Cycles list.
                case Guid id when id == RSEntityTypes.RSCompressedWorkTimeCycle:
                    return package.WorkTimes.Any(wt => wt.ProducingUnitWorkTimeProducedUnits.Any(x => x.ID == entityInstanceId));
                case Guid id when id == RSEntityTypes.RSCompressedScrap:
                    // Scrap and rework count as present if they are either top-level or nested
                    // under any work time, matching the two places removal searches.
                    return package.Scraps.Any(x => x.ID == entityInstanceId) ||
                           package.WorkTimes.Any(wt => wt.ProducingUnitWorkTimeScraps.Any(x => x.ID == entityInstanceId));
                case Guid id when id == RSEntityTypes.RSCompressedRework:
                    return package.Reworks.Any(x => x.ID == entityInstanceId) ||
                           package.WorkTimes.Any(wt => wt.ProducingUnitWorkTimeReworks.Any(x => x.ID == entityInstanceId));
                case Guid id when id == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                                  id == RSEntityTypes.RSCompressedOrderUsage ||
                                  id == RSEntityTypes.RSCompressedArticleUsage:
                    return package.WorkTimes.Any(x => x.ID == entityInstanceId);
                case Guid id when id == RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap:
                    return package.WorkTimes.Any(wt => wt.ProducingUnitWorkTimeScraps.Any(x => x.ID == entityInstanceId));
                case Guid id when id == RSEntityTypes.RSCompressedProducingUnitWorkTimeRework:
                    return package.WorkTimes.Any(wt => wt.ProducingUnitWorkTimeReworks.Any(x => x.ID == entityInstanceId));
                case Guid id when id == RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit:
                    return package.WorkTimes.Any(wt => wt.ProducingUnitWorkTimeProducedUnits.Any(x => x.ID == entityInstanceId));
                case Guid id when id == RSEntityTypes.RSCompressedProductionOrder:
                    // A production order is found through a work time's Order reference; work
                    // times without an order are skipped.
                    return package.WorkTimes.Any(wt => wt.Order != null && wt.Order.ID == entityInstanceId);
                case Guid id when id == RSEntityTypes.RSCompressedProductionData:
                    // Production data counts only when its work time exists and currently has
                    // ProductionData set.
                    return package.WorkTimes.Any(wt => wt.ID == entityInstanceId && wt.ProductionData != null);
                default:
                    return false;
            }
        }

        private static bool TryGetIntervalFromSnapshot(Guid compressedEntityTypeId, string serializedEntity, out EntityInterval interval)
        {
            // An unknown type returns false with the default interval, whose ProducingUnitId is
            // Guid.Empty.
            interval = default(EntityInterval);

            // Stops, shifts, breaks and work times are spans: they go through CreateInterval, and
            // their validity depends only on a non-empty ProducingUnitID.
            if (compressedEntityTypeId == RSEntityTypes.RSCompressedStop) {
                var entity = Deserialize<CompressedStop>(serializedEntity);
                interval = CreateInterval(entity.ProducingUnitID, entity.IntervalStart, entity.IntervalEnd);
                return interval.IsValid;
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedShiftInstance) {
                var entity = Deserialize<CompressedShiftInstance>(serializedEntity);
                interval = CreateInterval(entity.ProducingUnitID, entity.IntervalStart, entity.IntervalEnd);
                return interval.IsValid;
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedShiftBreak) {
                var entity = Deserialize<CompressedShiftBreak>(serializedEntity);
                interval = CreateInterval(entity.ProducingUnitID, entity.IntervalStart, entity.IntervalEnd);
                return interval.IsValid;
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTime ||
                compressedEntityTypeId == RSEntityTypes.RSCompressedOrderUsage ||
                compressedEntityTypeId == RSEntityTypes.RSCompressedArticleUsage) {
                var entity = Deserialize<CompressedProducingUnitWorkTime>(serializedEntity);
                interval = CreateInterval(entity.ProducingUnitID, entity.IntervalStart, entity.IntervalEnd);
                return interval.IsValid;
            }

            // Cycles, scrap and rework are time-stamped items: they go through
            // TryGetProductionItemInterval, which also requires a TimeStamp.
            if (compressedEntityTypeId == RSEntityTypes.RSCompressedCycle) {
                var entity = Deserialize<CompressedCycle>(serializedEntity);
                return TryGetProductionItemInterval(entity.ProducingUnitID, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedWorkTimeCycle) {
                var entity = Deserialize<CompressedWorkTimeCycle>(serializedEntity);
                // Work-time cycles carry no producing unit here. Guid.Empty is passed, so the
                // result is false, although Start and End are still filled from the time stamps.
                return TryGetProductionItemInterval(Guid.Empty, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedScrap) {
                var entity = Deserialize<CompressedScrap>(serializedEntity);
                return TryGetProductionItemInterval(entity.ProducingUnitID, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedRework) {
                var entity = Deserialize<CompressedRework>(serializedEntity);
                return TryGetProductionItemInterval(entity.ProducingUnitID, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            // Nested scrap and rework use the same snapshot types as their top-level counterparts.
            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap) {
                var entity = Deserialize<CompressedScrap>(serializedEntity);
                return TryGetProductionItemInterval(entity.ProducingUnitID, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTimeRework) {
                var entity = Deserialize<CompressedRework>(serializedEntity);
                return TryGetProductionItemInterval(entity.ProducingUnitID, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            if (compressedEntityTypeId == RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit) {
                var entity = Deserialize<CompressedWorkTimeCycle>(serializedEntity);
                return TryGetProductionItemInterval(Guid.Empty, entity.TimeStamp, entity.LastTimeStamp, out interval);
            }

            return false;
        }

        /// <summary>
        /// A time span on one producing unit. Guid.Empty in ProducingUnitId marks it as not usable.
        /// </summary>
        private struct EntityInterval
        {
            public Guid ProducingUnitId;
            public DateTime Start;
            public DateTime End;

            /// <summary>
            /// Only the unit is checked; nothing requires Start to be before End.
            /// </summary>
            public bool IsValid {
                get { return ProducingUnitId != Guid.Empty; }
            }

            /// <summary>
            /// The test is strict on both sides, so spans that merely touch do not intersect. For
            /// example, 08:00–10:00 against 10:00–12:00 gives 08:00 &lt; 12:00 true but 10:00 &gt;
            /// 10:00 false, so the result is false. An open end (MaxValue) overlaps every query
            /// that ends after Start.
            /// </summary>
            public bool Intersects(DateTime intervalStart, DateTime intervalEnd)
            {
                return Start < intervalEnd && End > intervalStart;
            }
        }
        /// <summary>
        /// A null end becomes DateTime.MaxValue, so an unfinished span reaches indefinitely
        /// forward.
        /// </summary>
        private static EntityInterval CreateInterval(Guid producingUnitId, DateTime intervalStart, DateTime? intervalEnd)
        {
            return new EntityInterval
            {
                ProducingUnitId = producingUnitId,
                Start = intervalStart,
                End = intervalEnd ?? DateTime.MaxValue
            };
        }

        /// <summary>
        /// A missing TimeStamp becomes MinValue and a missing LastTimeStamp becomes MaxValue, but
        /// the result is true only when both the unit and TimeStamp are present. For example, unit
        /// P with TimeStamp 09:00 and no LastTimeStamp gives 09:00 to MaxValue and true.
        /// </summary>
        private static bool TryGetProductionItemInterval(Guid producingUnitId, DateTime? timeStamp, DateTime? lastTimeStamp, out EntityInterval interval)
        {
            interval = new EntityInterval
            {
                ProducingUnitId = producingUnitId,
                Start = timeStamp ?? DateTime.MinValue,
                End = lastTimeStamp ?? DateTime.MaxValue
            };

            return producingUnitId != Guid.Empty && timeStamp.HasValue;
        }

        private static T Deserialize<T>(string serializedEntity)
        {
            // A null or non-Base64 string makes Convert.FromBase64String throw, and the exception
            // is not caught here.
            byte[] bytes = Convert.FromBase64String(serializedEntity);
            using (var memoryStream = new MemoryStream(bytes)) {
                var value = Serializer.Deserialize<T>(memoryStream);
                // Date/times are passed through CompressedBase.ConvertDateTimesFromUtcSnapshot
                // before the value is returned, so every caller receives already converted times,
                // including the interval helpers.
                CompressedBase.ConvertDateTimesFromUtcSnapshot(value);
                return value;
            }
        }
    }
}
