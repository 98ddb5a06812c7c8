/*
 * Abstract base for compact, protobuf-serialized entity items that act as IRSProxyItem without the
 * full live change machinery. Property setters store the value and, unless registration is
 * suppressed, raise PropertyChanged and add a ChangeBase to the current model; that change carries
 * a base64 protobuf snapshot of the whole item. Before each snapshot, proto-marked DateTime
 * members are shifted to UTC in place and shifted back afterwards; UpdateWithChanges merges an
 * incoming snapshot back into the same instance. Metadata calls such as references, calculated
 * values and the create script go to a per-type template item that Initialize builds once from the
 * model. Static helpers find the compressed work time that owns a nested scrap, rework, cycle or
 * production-data item, so that saving the item queues a change on that parent.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.ComponentModel.DataAnnotations;
using ProtoBuf;
using System.IO;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Most metadata members index emptyInstance by EntityTypeID. Initialize must therefore have
    /// run, and the type must be one of its keys; otherwise the Dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public abstract class CompressedBase : IRSProxyItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Guards the one-time fill of emptyInstance. initialized is checked once before taking the
        /// lock and once inside it.
        /// </summary>
        private static readonly object initializeLock = new object();
        private static bool initialized = false;
        /// <summary>
        /// Shared by every instance. Any value above zero suppresses change registration for all
        /// items, not just one.
        /// </summary>
        private static int suppressChangeRegistrationDepth = 0;

        /// <summary>
        /// Per-instance suppression used while protobuf fills the object or a snapshot is merged.
        /// ProtoIgnore keeps the flag out of the snapshot itself.
        /// </summary>
        [ProtoIgnore]
        private bool suppressChangeRegistration = false;

        /// <summary>
        /// Template items keyed by entity type ID. They answer the reference, script and
        /// calculation calls made on compressed items of that type.
        /// </summary>
        protected static Dictionary<Guid, IRSProxyItem> emptyInstance = new Dictionary<Guid, IRSProxyItem>();
        /// <summary>
        /// Reflection results per runtime type, so the member scan in CreateProtoDateMembers runs
        /// once per type. GetOrAdd may call the factory more than once under contention, but only
        /// one result is kept.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, ProtoDateMembers> protoDateMembers = new System.Collections.Concurrent.ConcurrentDictionary<Type, ProtoDateMembers>();
        /// <summary>
        /// Set by MarkForDelete, by the Disabled setter and by a deleted snapshot. While it is set,
        /// RegisterOwnCompressedEntityChange drops every non-delete change.
        /// </summary>
        private bool disabled = false;
        /// <summary>
        /// True while SyncBoundCollection rewrites a collection, so the collection's own change
        /// events do not enqueue snapshots.
        /// </summary>
        protected bool rebuildingBoundCollections = false;

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public abstract string Caption { get; set; }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public abstract Guid ID { get; set; }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public abstract Guid EntityTypeID { get; set; }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public abstract Guid BaseTypeID { get; set; }

        /// <summary>
        /// The model passed on the first successful call decides all templates; later calls return
        /// at once, even with another model. The dictionary is cleared first so that a retry after
        /// a failed fill starts from an empty map.
        /// </summary>
        public static void Initialize(IDataModel model)
        {
            if (initialized) return;

            lock (initializeLock)
            {
                if (initialized) return;

                emptyInstance.Clear();

                // These thirteen entries are stored exactly as CreateNew returns them. The two
                // production-data types below are stored only when non-null, so their keys can be
                // absent.
                emptyInstance[RSEntityTypes.RSProducingUnitCycle] = model.CreateNew(RSEntityTypes.RSProducingUnitCycle);
                emptyInstance[RSEntityTypes.RSProducingUnitScrap] = model.CreateNew(RSEntityTypes.RSProducingUnitScrap);
                emptyInstance[RSEntityTypes.RSProducingUnitRework] = model.CreateNew(RSEntityTypes.RSProducingUnitRework);
                emptyInstance[RSEntityTypes.RSProducingUnitWorkTimeProducedUnit] = model.CreateNew(RSEntityTypes.RSProducingUnitWorkTimeProducedUnit);
                emptyInstance[RSEntityTypes.RSProducingUnitWorkTimeScrap] = model.CreateNew(RSEntityTypes.RSProducingUnitWorkTimeScrap);
                emptyInstance[RSEntityTypes.RSProducingUnitWorkTimeRework] = model.CreateNew(RSEntityTypes.RSProducingUnitWorkTimeRework);
                emptyInstance[RSEntityTypes.RSCategorizedStop] = model.CreateNew(RSEntityTypes.RSCategorizedStop);
                emptyInstance[RSEntityTypes.RSProducingUnitWorkTime] = model.CreateNew(RSEntityTypes.RSProducingUnitWorkTime);
                emptyInstance[RSEntityTypes.RSOrderUsage] = model.CreateNew(RSEntityTypes.RSOrderUsage);
                emptyInstance[RSEntityTypes.RSArticleUsage] = model.CreateNew(RSEntityTypes.RSArticleUsage);
                emptyInstance[RSEntityTypes.RSProductionOrder] = model.CreateNew(RSEntityTypes.RSProductionOrder);
                emptyInstance[RSEntityTypes.RSShiftInstance] = model.CreateNew(RSEntityTypes.RSShiftInstance);
                emptyInstance[RSEntityTypes.RSShiftBreakInstance] = model.CreateNew(RSEntityTypes.RSShiftBreakInstance);
                var pulseProductionData = model.CreateNew(RSEntityTypes.RSPulseProductionData);
                if (pulseProductionData != null)
                    emptyInstance[RSEntityTypes.RSPulseProductionData] = pulseProductionData;
                var productionData = model.CreateNew(RSEntityTypes.RSProductionData);
                if (productionData != null)
                    emptyInstance[RSEntityTypes.RSProductionData] = productionData;

                // Set only after every CreateNew call has returned. If one throws, the flag stays
                // false and the next call clears the map and retries.
                initialized = true;
            }
        }

        public CompressedBase()
        {
            // The first instance constructed triggers Initialize with the environment's current
            // model, so Environment.Current must be set up before any compressed item is created.
            if (!initialized) Initialize(Environment.Current.Model);
        }

        internal bool IsChangeRegistrationSuppressed
        {
            // Either this item is being deserialized or merged, or some caller is inside
            // RunWithoutChangeRegistration.
            get { return suppressChangeRegistration || suppressChangeRegistrationDepth > 0; }
        }

        /// <summary>
        /// Nested calls stack: two nested calls raise the depth to 2, and registration resumes only
        /// when the outermost call leaves. The finally block decrements even if the action throws.
        /// </summary>
        public static void RunWithoutChangeRegistration(Action action)
        {
            suppressChangeRegistrationDepth++;
            try
            {
                action();
            }
            finally
            {
                suppressChangeRegistrationDepth--;
            }
        }

        /// <summary>
        /// protobuf-net callback that turns setters into plain assignments while fields are read
        /// from the stream, so loading never enqueues changes.
        /// </summary>
        [ProtoBeforeDeserialization]
        private void OnBeforeDeserialization()
        {
            suppressChangeRegistration = true;
        }

        /// <summary>
        /// Re-enables registration after deserialization and then runs the subclass hook.
        /// </summary>
        [ProtoAfterDeserialization]
        private void OnAfterDeserialization()
        {
            suppressChangeRegistration = false;
            OnDeserialized();
        }

        /// <summary>
        /// Called after protobuf deserialization and after ApplySerializedEntity, once dates have
        /// been converted back.
        /// </summary>
        protected virtual void OnDeserialized()
        {
        }

        /// <summary>
        /// Cached proto-marked fields and properties of one type, as collected by
        /// CreateProtoDateMembers.
        /// </summary>
        private sealed class ProtoDateMembers
        {
            public ProtoDateMembers(System.Reflection.FieldInfo[] fields, System.Reflection.PropertyInfo[] properties)
            {
                Fields = fields;
                Properties = properties;
            }

            public System.Reflection.FieldInfo[] Fields { get; }

            public System.Reflection.PropertyInfo[] Properties { get; }
        }

        /// <summary>
        /// The zone used to read non-UTC dates as wall-clock time when they are converted for
        /// snapshots.
        /// </summary>
        internal static TimeZoneInfo GetRsDateTimeTimeZone()
        {
            return ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.CurrentTimeZone;
        }

        /// <summary>
        /// A non-UTC value is read as wall-clock time in the configured zone, even when its Kind is
        /// Local. For example, with a UTC+2 zone, 10:00 becomes 08:00 UTC. If the zone conversion
        /// throws, for instance for a time inside a daylight-saving gap, the machine-local
        /// ToUniversalTime is tried; if that also throws, the value is returned unchanged.
        /// </summary>
        internal static DateTime ToUtcForSnapshot(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc || !IsConvertibleDateTime(dateTime))
                return dateTime;

            try
            {
                return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), GetRsDateTimeTimeZone());
            }
            catch
            {
                try
                {
                    return dateTime.ToUniversalTime();
                }
                catch
                {
                    return dateTime;
                }
            }
        }

        /// <summary>
        /// Any non-UTC Kind is relabelled as UTC, not converted, and then shifted into the
        /// configured zone and marked Local. So 08:00 UTC with a UTC+2 zone gives 10:00 Local,
        /// which undoes ToUtcForSnapshot.
        /// </summary>
        internal static DateTime FromUtcSnapshot(DateTime dateTime)
        {
            if (!IsConvertibleDateTime(dateTime))
                return dateTime;

            try
            {
                var utc = dateTime.Kind == DateTimeKind.Utc ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(utc, GetRsDateTimeTimeZone()), DateTimeKind.Local);
            }
            catch
            {
                return dateTime;
            }
        }

        private static bool IsConvertibleDateTime(DateTime dateTime)
        {
            // Leaves out the first and last day of the DateTime range, so zone offsets cannot
            // overflow. Defaults such as DateTime.MinValue pass through every converter unchanged.
            return dateTime > DateTime.MinValue.AddDays(1) && dateTime < DateTime.MaxValue.AddDays(-1);
        }

        internal static void ConvertDateTimesToUtcForSnapshot(object obj)
        {
            ConvertProtoDateTimes(obj, ToUtcForSnapshot);
        }

        internal static void ConvertDateTimesFromUtcSnapshot(object obj)
        {
            ConvertProtoDateTimes(obj, FromUtcSnapshot);
        }

        /// <summary>
        /// Does nothing when any argument is null or both zones share an Id, because the conversion
        /// would be an identity.
        /// </summary>
        internal static void ConvertDateTimesBetweenTimeZones(object obj, TimeZoneInfo source, TimeZoneInfo destination)
        {
            if (obj == null || source == null || destination == null || source.Id == destination.Id)
                return;
            ConvertProtoDateTimes(obj, dateTime => ConvertBetweenTimeZones(dateTime, source, destination));
        }

        /// <summary>
        /// The value is read as wall-clock time in source and returned as wall-clock time in
        /// destination, labelled Local. If the conversion throws, the original value is returned.
        /// </summary>
        internal static DateTime ConvertBetweenTimeZones(DateTime dateTime, TimeZoneInfo source, TimeZoneInfo destination)
        {
            if (!IsConvertibleDateTime(dateTime))
                return dateTime;
            try
            {
                return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), source, destination), DateTimeKind.Local);
            }
            catch
            {
                return dateTime;
            }
        }

        /// <summary>
        /// Walks this object's proto fields, public and non-public, and then, if includeProperties
        /// is set, its public proto properties. Each DateTime value is rewritten in place through
        /// convert, and the walk recurses into lists and ProtoContract-typed members.
        /// includeProperties is passed unchanged down the recursion.
        /// </summary>
        private static void ConvertProtoDateTimes(object obj, Func<DateTime, DateTime> convert, bool includeProperties = true)
        {
            if (obj == null)
                return;

            // Member lists are looked up by runtime type, so a subclass gets its own cached scan.
            var members = protoDateMembers.GetOrAdd(obj.GetType(), CreateProtoDateMembers);
            for (int i = 0; i < members.Fields.Length; i++)
            {
                var field = members.Fields[i];
                ConvertProtoDateMember(field.FieldType, field.GetValue(obj), value => field.SetValue(obj, value), convert, includeProperties);
            }

            if (!includeProperties)
                return;

            for (int i = 0; i < members.Properties.Length; i++)
            {
                var property = members.Properties[i];
                // Read-only properties are still read, so nested objects inside them are walked,
                // but the converted value is written only when a setter exists.
                ConvertProtoDateMember(property.PropertyType, property.GetValue(obj, null), value =>
                {
                    if (property.CanWrite)
                        property.SetValue(obj, value, null);
                }, convert, includeProperties);
            }
        }

        /// <summary>
        /// GetFields with NonPublic returns private fields declared on the given type, not private
        /// fields of its base classes. ProtoMember is checked with inherit set to true.
        /// </summary>
        private static ProtoDateMembers CreateProtoDateMembers(Type type)
        {
            const System.Reflection.BindingFlags fieldFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var fields = type.GetFields(fieldFlags);
            var protoFields = new List<System.Reflection.FieldInfo>(fields.Length);
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].IsDefined(typeof(ProtoMemberAttribute), true))
                    protoFields.Add(fields[i]);
            }

            // Only readable, non-indexed public instance properties with ProtoMember are kept,
            // because GetValue is later called on them with no index arguments.
            var properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            var protoProperties = new List<System.Reflection.PropertyInfo>(properties.Length);
            for (int i = 0; i < properties.Length; i++)
            {
                var property = properties[i];
                if (property.CanRead &&
                    property.GetIndexParameters().Length == 0 &&
                    property.IsDefined(typeof(ProtoMemberAttribute), true))
                {
                    protoProperties.Add(property);
                }
            }

            return new ProtoDateMembers(protoFields.ToArray(), protoProperties.ToArray());
        }

        private static void ConvertProtoDateMember(Type memberType, object value, Action<object> setValue, Func<DateTime, DateTime> convert, bool includeProperties)
        {
            // A boxed DateTime? that holds a value arrives as a DateTime, so the second branch
            // converts it. A null nullable matches no branch and is skipped.
            if (memberType == typeof(DateTime) && value is DateTime)
            {
                setValue(convert((DateTime)value));
            }
            else if (memberType == typeof(DateTime?) && value is DateTime)
            {
                setValue(convert((DateTime)value));
            }
            else if (value is System.Collections.IList list)
            {
                foreach (var item in list)
                    ConvertProtoDateTimes(item, convert, includeProperties);
            }
            else if (value != null && memberType.GetCustomAttributes(typeof(ProtoContractAttribute), true).Length > 0)
            {
                ConvertProtoDateTimes(value, convert, includeProperties);
            }
        }

        /// <summary>
        /// Order of checks: while suppressed, only the field is assigned; an equal value does
        /// nothing; a name ending in "ID" is assigned and notified without a change; any other name
        /// is assigned, notified and registered under the property name. For example,
        /// "ProductionOrderID" only notifies, while "IntervalEnd" enqueues a snapshot and re-adds
        /// the item to the report model.
        /// </summary>
        protected void SetSerializedProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (IsChangeRegistrationSuppressed)
            {
                field = value;
                return;
            }

            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            if (IsBackingIdProperty(propertyName))
            {
                // Backing id fields only notify; no change is enqueued for them here.
                field = value;
                RaisePropertyChangedInternal(propertyName);
                return;
            }

            field = value;
            RaisePropertyChangedInternal(propertyName);
            RegisterCompressedEntityChange(propertyName);
        }

        protected static bool IsBackingIdProperty(string propertyName)
        {
            // The comparison is ordinal and case-sensitive, so "OrderId" does not count as a
            // backing ID and is registered as a normal change.
            return !string.IsNullOrEmpty(propertyName) && propertyName.EndsWith("ID", StringComparison.Ordinal);
        }

        protected static IRSProxyItem GetModelItem(Guid id)
        {
            // Guid.Empty means "no reference" and returns null without querying the model.
            if (id == Guid.Empty)
                return null;

            return Environment.Current.Model.GetItem(id);
        }

        protected static IRSProxyItem GetModelItem(Guid? id)
        {
            if (!id.HasValue)
                return null;
            return GetModelItem(id.Value);
        }

        /// <summary>
        /// value must be null or expose an ID readable as a Guid, because it is read through
        /// dynamic binding. Unlike SetSerializedProperty, this stores the ID but notifies and
        /// registers under the reference property name, so a reference change always enqueues a
        /// snapshot unless suppressed.
        /// </summary>
        protected void SetReferenceProperty(ref Guid? idField, string referencePropertyName, object value)
        {
            Guid? id = (dynamic)value != null ? (Guid?)((dynamic)value).ID : null;
            
            if (IsChangeRegistrationSuppressed)
            {
                idField = id;
                return;
            }

            if (EqualityComparer<Guid?>.Default.Equals(idField, id))
                return;

            idField = id;
            RaisePropertyChangedInternal(referencePropertyName);
            RegisterCompressedEntityChange(referencePropertyName);
        }

        /// <summary>
        /// The non-nullable variant stores Guid.Empty for a null value, so clearing and never-set
        /// look the same.
        /// </summary>
        protected void SetReferenceProperty(ref Guid idField, string referencePropertyName, object value)
        {
            Guid id = (dynamic)value != null ? (Guid)((dynamic)value).ID : Guid.Empty;

            if (IsChangeRegistrationSuppressed)
            {
                idField = id;
                return;
            }

            if (idField == id)
                return;

            idField = id;
            RaisePropertyChangedInternal(referencePropertyName);
            RegisterCompressedEntityChange(referencePropertyName);
        }

        /// <summary>
        /// Type ID stamped on outgoing changes. By default it maps this item's EntityTypeID through
        /// ToCompressedEntityType; subclasses can override it.
        /// </summary>
        protected virtual Guid GetChangeEntityTypeID()
        {
            return RSEntityTypes.ToCompressedEntityType(EntityTypeID);
        }

        /// <summary>
        /// The UTC shift mutates the live object, so the snapshot holds UTC values and the instance
        /// is restored afterwards. The restore runs only when the forward pass completed, and it
        /// runs even when serialization throws.
        /// </summary>
        protected string SerializeEntity()
        {
            bool convertedToUtc = false;
            try
            {
                ConvertDateTimesToUtcForSnapshot(this);
                convertedToUtc = true;
            }
            catch
            {
                // Serialization must not fail just because UTC conversion is skipped.
            }

            try
            {
                using (var ms = new MemoryStream())
                {
                    Serializer.Serialize(ms, this);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            finally
            {
                if (convertedToUtc)
                {
                    try
                    {
                        ConvertDateTimesFromUtcSnapshot(this);
                    }
                    catch
                    {
                        // If conversion back is not supported for this object shape, leave the item as-is.
                    }
                }
            }
        }

        /// <summary>
        /// Produces the same base64 string that CreateCompressedEntityChange puts into a change.
        /// </summary>
        public string CreateSnapshot()
        {
            return SerializeEntity();
        }

        /// <summary>
        /// An empty or null snapshot leaves the item untouched. Merging into this instance, rather
        /// than creating a new one, keeps existing references to the object valid. Invalid base64
        /// throws FormatException, and the finally block still resets the flag, always to false.
        /// </summary>
        protected void ApplySerializedEntity(string serializedEntity)
        {
            if (string.IsNullOrEmpty(serializedEntity))
                return;

            suppressChangeRegistration = true;
            try
            {
                using (var ms = new MemoryStream(Convert.FromBase64String(serializedEntity)))
                {
                    Serializer.NonGeneric.Merge(ms, this);
                }
                // Snapshots hold UTC dates, as SerializeEntity writes them, so they are shifted
                // back to local wall-clock time before the subclass hook runs.
                ConvertDateTimesFromUtcSnapshot(this);
                OnDeserialized();
            }
            finally
            {
                suppressChangeRegistration = false;
            }
        }

        /// <summary>
        /// Each call makes a fresh change Id and a full snapshot. The delete flag goes into the
        /// entity payload built by CreateNewEntity, and Source is DataSource, which is always
        /// Guid.Empty here.
        /// </summary>
        protected ChangeBase CreateCompressedEntityChange(bool delete = false)
        {
            var entityTypeID = GetChangeEntityTypeID();
            var serializedEntity = SerializeEntity();

            return new ChangeBase
            {
                Id = Guid.NewGuid(),
                ChangeDate = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now,
                EntityInstanceID = ID,
                EntityTypeID = entityTypeID,
                NewEntity = CompressedEntityChange.CreateNewEntity(ID, entityTypeID, serializedEntity, delete),
                Mode = ReferenceChangeMode.ChangeReference,
                Source = DataSource
            };
        }

        protected void RaisePropertyChangedInternal(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lookup order: compressed production data gives ParentWorkTime; a compressed scrap,
        /// rework or cycle gives its compressed work time; a non-nested item gives null. Otherwise
        /// a live parent read from ProducingUnitWorkTime is used, directly when compressed, or else
        /// by looking up its ID. For example, a live scrap whose parent is a plain item with ID X
        /// resolves to the compressed work time cached under X.
        /// </summary>
        public static CompressedProducingUnitWorkTime GetOwningCompressedWorkTime(IRSProxyItem item)
        {
            if (item == null)
                return null;

            if (item is CompressedProductionData productionData)
                return productionData.ParentWorkTime;

            var parentFromNestedItem = GetCompressedParentFromNestedItem(item);
            if (parentFromNestedItem != null)
                return parentFromNestedItem;

            if (!IsNestedWorkTimeItem(item))
                return null;

            var liveParent = GetLiveParentWorkTime(item);
            if (liveParent is CompressedProducingUnitWorkTime compressedParent)
                return compressedParent;
            if (liveParent != null)
                return FindCompressedWorkTimeById(liveParent.ID);

            // Production data without a readable parent is looked up by its own ID among the
            // compressed work times.
            if (IsProductionDataItem(item))
                return FindCompressedWorkTimeById(item.ID);

            return null;
        }

        /// <summary>
        /// Returns false when no owner is found; otherwise it returns what the owner's
        /// TryAddLiveNestedItem reports.
        /// </summary>
        public static bool QueueOwningWorkTimeChange(IRSProxyItem item)
        {
            var parent = GetOwningCompressedWorkTime(item);
            if (parent == null)
                return false;

            return parent.TryAddLiveNestedItem(item);
        }

        public static bool TryHandleLiveNestedSave(IRSProxyItem item)
        {
            // Compressed items register their own changes, so only live items are routed to an
            // owning work time here.
            if (item == null || item is CompressedBase)
                return false;

            return QueueOwningWorkTimeChange(item);
        }

        /// <summary>
        /// Registers with no property name, so the item is not re-added to the report model.
        /// </summary>
        public void QueueCompressedChange()
        {
            RegisterCompressedEntityChange();
        }

        public virtual void OnSave()
        {
        }

        /// <summary>
        /// Beyond the compressed checks, this matches on entity or base type ID, so a compressed
        /// scrap whose parent is not compressed can still count as nested.
        /// </summary>
        public static bool IsNestedWorkTimeItem(IRSProxyItem item)
        {
            if (item == null)
                return false;

            if (item is CompressedProductionData)
                return true;

            if (GetCompressedParentFromNestedItem(item) != null)
                return true;

            return IsProductionDataItem(item) ||
                IsLiveWorkTimeNestedType(item);
        }

        internal static IEnumerable<CompressedProducingUnitWorkTime> GetLoadedCompressedWorkTimes()
        {
            // Every step is null-tolerant; when there is no environment, model, report model or
            // prepared list, an empty sequence is returned.
            var reportModelCache = Environment.Current?.Model?.ReportModel;
            if (reportModelCache?.PreparedWorkTimes == null)
                return Enumerable.Empty<CompressedProducingUnitWorkTime>();

            // Queries the full DateTime range to get every prepared interval. OfType drops entries
            // that are not compressed work times, and the sequence is evaluated only when
            // enumerated.
            return reportModelCache.PreparedWorkTimes
                .GetIntersectingIntervals(DateTime.MinValue, DateTime.MaxValue)
                .OfType<CompressedProducingUnitWorkTime>();
        }

        /// <summary>
        /// Only these three compressed types are recognised. The as cast gives null when the parent
        /// is not a compressed work time.
        /// </summary>
        private static CompressedProducingUnitWorkTime GetCompressedParentFromNestedItem(IRSProxyItem item)
        {
            if (item is CompressedScrap scrap)
                return scrap.ProducingUnitWorkTime as CompressedProducingUnitWorkTime;

            if (item is CompressedRework rework)
                return rework.ProducingUnitWorkTime as CompressedProducingUnitWorkTime;

            if (item is CompressedWorkTimeCycle cycle)
                return cycle.ProducingUnitWorkTime as CompressedProducingUnitWorkTime;

            return null;
        }

        private static IRSProxyItem GetLiveParentWorkTime(IRSProxyItem item)
        {
            // Checks for the property by reflection before the dynamic read, so items without
            // ProducingUnitWorkTime return null instead of throwing a binder error.
            if (item == null || !ALNEVIO.RSProduction.Utils.TypeHelper.PropertyExists(item, "ProducingUnitWorkTime"))
                return null;

            return ((dynamic)item).ProducingUnitWorkTime as IRSProxyItem;
        }

        private static CompressedProducingUnitWorkTime FindCompressedWorkTimeById(Guid id)
        {
            if (id == Guid.Empty)
                return null;

            var reportModelCache = Environment.Current?.Model?.ReportModel;
            if (reportModelCache == null)
                return null;

            // Tries the article usage, order usage and work time keys in that order; the first hit
            // that is a CompressedProducingUnitWorkTime wins.
            return reportModelCache.GetItem(RSEntityTypes.RSArticleUsage, id) as CompressedProducingUnitWorkTime ??
                   reportModelCache.GetItem(RSEntityTypes.RSOrderUsage, id) as CompressedProducingUnitWorkTime ??
                   reportModelCache.GetItem(RSEntityTypes.RSProducingUnitWorkTime, id) as CompressedProducingUnitWorkTime;
        }

        internal static bool IsProductionDataItem(IRSProxyItem item)
        {
            if (item == null)
                return false;

            // Matches either production-data type on the entity or base type ID, or a compressed
            // production data instance.
            return item.EntityTypeID == RSEntityTypes.RSPulseProductionData ||
                item.EntityTypeID == RSEntityTypes.RSProductionData ||
                item.BaseTypeID == RSEntityTypes.RSPulseProductionData ||
                item.BaseTypeID == RSEntityTypes.RSProductionData ||
                item is CompressedProductionData;
        }

        internal static bool IsLiveWorkTimeNestedType(IRSProxyItem item)
        {
            if (item == null)
                return false;

            return item.EntityTypeID == RSEntityTypes.RSProducingUnitWorkTimeScrap ||
                item.EntityTypeID == RSEntityTypes.RSProducingUnitWorkTimeRework ||
                item.EntityTypeID == RSEntityTypes.RSProducingUnitWorkTimeProducedUnit ||
                item.BaseTypeID == RSEntityTypes.RSProducingUnitWorkTimeScrap ||
                item.BaseTypeID == RSEntityTypes.RSProducingUnitWorkTimeRework ||
                item.BaseTypeID == RSEntityTypes.RSProducingUnitWorkTimeProducedUnit;
        }

        /// <summary>
        /// Without a compressed parent, the item registers its own snapshot. With one, a delete
        /// first removes the item from the parent, so the parent's new snapshot no longer contains
        /// it; removing it afterwards would send a snapshot that still includes it.
        /// </summary>
        protected void RegisterNestedWorkTimeChange(bool delete = false)
        {
            var parent = GetCompressedParentFromNestedItem(this);
            if (parent == null)
            {
                RegisterOwnCompressedEntityChange(null, delete);
                return;
            }

            if (delete)
                parent.RemoveNestedItem(this);

            parent.RegisterCompressedEntityChange();
        }

        /// <summary>
        /// Common entry for setters, bound collections, Disabled and MarkForDelete; subclasses can
        /// override it to redirect registration.
        /// </summary>
        internal virtual void RegisterCompressedEntityChange(string propertyName = null, bool delete = false)
        {
            RegisterOwnCompressedEntityChange(propertyName, delete);
        }

        protected void RegisterOwnCompressedEntityChange(string propertyName, bool delete)
        {
            // An item with an empty ID is never registered, and neither is any item while
            // registration is suppressed.
            if (IsChangeRegistrationSuppressed || ID == Guid.Empty)
                return;

            // A disabled item can still send a delete change, which lets the Disabled setter and
            // MarkForDelete go through after setting the flag.
            if (!delete && disabled)
                return;

            var model = Environment.Current?.Model;
            if (model == null)
                return;

            var change = CreateCompressedEntityChange(delete);
            // The change is added to the model before the report model is updated.
            model.AddNewChange(change);

            if (delete)
            {
                model.ReportModel?.RemoveItem(this);
                return;
            }

            // Changes to the time range re-add the item to the loaded report model.
            if (propertyName == "TimeStamp" || propertyName == "LastTimeStamp" || propertyName == "IntervalStart" || propertyName == "IntervalEnd")
                model.ReportModel?.AddItem(this, true, false);
        }

        /// <summary>
        /// disabled is set before registering, without raising PropertyChanged, so any later
        /// non-delete edit is dropped. When suppressed or when the ID is empty, nothing changes,
        /// including the flag.
        /// </summary>
        public void MarkForDelete()
        {
            if (IsChangeRegistrationSuppressed || ID == Guid.Empty)
                return;

            disabled = true;
            RegisterCompressedEntityChange(null, true);
        }

        /// <summary>
        /// fieldDefinitionIDs is ignored; every reference from the template is returned.
        /// </summary>
        public IEnumerable<RSReferenceInfo> GetReferences(List<Guid> fieldDefinitionIDs)
        {
            return GetReferences();
        }

        public IEnumerable<RSReferenceInfo> GetReferences()
        {
            // A missing or null template gives no references instead of throwing.
            if (!emptyInstance.TryGetValue(EntityTypeID, out var emptyItem) || emptyItem == null)
                return Enumerable.Empty<RSReferenceInfo>();

            var references = emptyItem.GetReferences();
            // Parent is set on the reference objects the template returned, so they point at this
            // item.
            foreach (var reference in references)
                reference.Parent = this;

            return references;
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IDataModel Model { get => Environment.Current.Model; set => throw new NotSupportedException(); }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public IPythonHost Python { get => Environment.Current.PythonHost; set => throw new NotSupportedException(); }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public RSMetaEntity MetaEntity { get => this.Model.EmptyTypes[this.EntityTypeID]; set { throw new NotSupportedException(); } }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Dictionary<Guid, RSMetaEntity> MetaEntities { get => this.Model.EmptyTypes; set { throw new NotSupportedException(); } }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public string Icon
        {
            get
            {
                return "";
            }
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public bool IsNew { get => false; set => throw new NotSupportedException(); }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public bool Disabled
        {
            get
            {
                return disabled;
            }
            set
            {
                if (disabled == value)
                    return;

                disabled = value;
                RaisePropertyChangedInternal(nameof(Disabled));

                if (!IsChangeRegistrationSuppressed)
                    RegisterCompressedEntityChange(nameof(Disabled), value);
            }
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid DataSource { get => Guid.Empty; set => throw new NotSupportedException(); }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public bool Initialized { get => true; set => throw new NotSupportedException(); }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public DateTime LastModifiedDate
        {
            get
            {
                return DateTime.MinValue;
            }
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public Guid CreateScript { get => emptyInstance[EntityTypeID].CreateScript; set => throw new NotSupportedException(); }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value is computed by the template item, not from this instance's data.
        /// </summary>
        public object CalculateValue(string id, Type type)
        {
            return emptyInstance[EntityTypeID].CalculateValue(id, type);
        }

        /// <summary>
        /// Any change made to the returned object also changes the original.
        /// </summary>
        public object Clone()
        {
            // Compressed nested items are stored by value in the compressed tree,
            // so Clone returns the same instance.
            return this;
        }

        public string GetExpressionQuery(string exprPropertyName)
        {
            return emptyInstance[EntityTypeID].GetExpressionQuery(exprPropertyName);
        }

        /// <summary>
        /// The collection and its handler are created and subscribed only once. Its contents are
        /// rebuilt from items on every call, and a null items list leaves it empty.
        /// </summary>
        protected RSReferenceCollection<T> EnsureBoundCollection<T>(ref RSReferenceCollection<T> collection, IList<T> items, string propertyName) where T : class, IRSProxyItem
        {
            if (collection == null)
            {
                collection = new RSReferenceCollection<T> { PropertyName = propertyName };
                collection.InternalCollectionChangedEvent += BoundCollectionChanged;
            }

            SyncBoundCollection(collection, items);
            return collection;
        }

        private void SyncBoundCollection<T>(RSReferenceCollection<T> collection, IList<T> items) where T : class, IRSProxyItem
        {
            rebuildingBoundCollections = true;
            try
            {
                // Removal iterates a ToList copy, so the collection is not changed while it is
                // being enumerated.
                foreach (var item in collection.ToList())
                    collection.InternalRemove(item);

                if (items == null)
                    return;

                foreach (var item in items)
                    collection.InternalAdd(item);
            }
            finally
            {
                // Reset in finally, which also covers the early return when items is null.
                rebuildingBoundCollections = false;
            }
        }

        private void BoundCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            // Events caused by SyncBoundCollection or by a snapshot merge are dropped, so only
            // user edits enqueue snapshots.
            if (rebuildingBoundCollections || IsChangeRegistrationSuppressed)
                return;

            OnBoundCollectionChanged(sender, e);
        }

        protected virtual void OnBoundCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            // By default any collection edit sends a whole-item snapshot with no property name.
            RegisterCompressedEntityChange();
        }

        /// <summary>
        /// Keeps a template collection reference only when this runtime type has a matching
        /// property: by PropertyName first, then by Caption with illegal characters removed. The
        /// property's type must derive from RSReferenceCollectionBase. The kept reference objects
        /// are changed in place to point at this item and at the property that matched.
        /// </summary>
        public virtual IEnumerable<RSReferenceInfo> GetReferenceCollections()
        {
            if (!emptyInstance.TryGetValue(EntityTypeID, out var emptyItem) || emptyItem == null)
                return Enumerable.Empty<RSReferenceInfo>();

            var references = new List<RSReferenceInfo>();
            foreach (var reference in emptyItem.GetReferenceCollections())
            {
                var property = GetType().GetProperty(reference.PropertyName) ??
                    GetType().GetProperty(ALNEVIO.RSProduction.Utils.TypeHelper.RemoveIllegalChars(reference.Caption ?? string.Empty));
                if (property == null || !typeof(RSReferenceCollectionBase).IsAssignableFrom(property.PropertyType))
                    continue;

                reference.Parent = this;
                reference.PropertyName = property.Name;
                reference.ParentPropertyName = property.Name;
                references.Add(reference);
            }

            return references;
        }

        public RSReferenceInfo GetReferenceInfo(string propertyName)
        {
            // Returns null when no reference has that property name.
            return GetReferences().FirstOrDefault(x => x.PropertyName == propertyName);
        }

        public IEnumerable<RSReferenceInfo> GetSingleReferences()
        {
            // Only single references are kept, and the result is materialized with ToList.
            return GetReferences().Where(x => !x.IsManyReference).ToList();
        }

        public IEnumerable<RSReferenceInfo> GetUncalculatedReferences()
        {
            // No reference is treated as calculated here, so this equals GetReferences.
            return GetReferences();
        }

        public IEnumerable<RSReferenceInfo> GetUncalculatedSingleReferences()
        {
            return GetReferences().Where(x => !x.IsManyReference).ToList();
        }

        public void InvalidateCalculatedValueFromCache(Guid fieldID)
        {
            // Invalidation runs on the shared template item, so it affects every compressed item
            // of this type.
            emptyInstance[EntityTypeID].InvalidateCalculatedValueFromCache(fieldID);
        }

        public bool IsSubclassOf(Guid rsType)
        {
            return emptyInstance[EntityTypeID].IsSubclassOf(rsType);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChangedInternal(propertyName);
        }

        public void RaisePropertyChangedNoUpdate(string propertyName)
        {
            // Behaves exactly like RaisePropertyChanged here.
            RaisePropertyChangedInternal(propertyName);
        }

        public void RegisterChangeHandler(RSReferenceCollectionBase refCollection)
        {
            // Compressed nested collections are serialized as part of the parent tree.
            // The live classic IRSProxyItem handlers are intentionally not installed here.
        }

        public void RSManyReferenceCollection_Changed(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
        {
        }

        public void SetSingleReference(IRSProxyItem newItem, string propertyName)
        {
        }

        /// <summary>
        /// References on these items change only through SetReferenceProperty and snapshot merges,
        /// so both overloads ignore their arguments.
        /// </summary>
        public void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false)
        {
        }

        public void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false)
        {
        }

        public void UpdateWithChanges(ChangeBase change)
        {
            // Changes without a compressed snapshot are ignored.
            if (!CompressedEntityChange.TryGetSnapshot(change, out var serializedEntity, out var deleted))
                return;

            ApplySerializedEntity(serializedEntity);

            // A deleted snapshot disables the item directly, without raising PropertyChanged or
            // queuing a change, so later non-delete edits are dropped.
            if (deleted)
            {
                suppressChangeRegistration = true;
                try
                {
                    disabled = true;
                }
                finally
                {
                    suppressChangeRegistration = false;
                }
            }
        }
    }
}
