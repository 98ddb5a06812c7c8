/*
 * Loads a stored entity model from a DefinitionModel file under the base directory's MasterVersion
 * folder and serves it as read-only definitions and flat data records. InitializeComponent loads
 * the entities, then GetDataFromRSEntity builds entity and field definitions from the definition
 * entities. Once Definitions is set, it turns every entity into EntityData and FieldData records,
 * first writing back-references into the loaded entities so both ends of a reference carry ids.
 * Queries filter the Data list built at that point, and the save methods store nothing.
 * Definitions and Data stay empty until InitializeComponent has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data;
using Library.Data.Definition;
using Library.SLLocalStorage;

namespace Component.DefinitionDataManager
{
    /// <summary>
    /// Holds the loaded model in memory; every query method reads Definitions and Data as they were
    /// built during initialization.
    /// </summary>
    public class DefinitionDataManager : IDataManager, IComponent
    {
        /// <summary>
        /// Public and replaced wholesale during initialization. It is still empty on the first
        /// GenerateData call, and that is what skips the reference back-fill while definitions are
        /// being built.
        /// </summary>
        public List<BaseDefinition> Definitions = new List<BaseDefinition>();
        /// <summary>
        /// Flat EntityData and FieldData records for every loaded entity, built after Definitions
        /// so that reference fields already hold the back-filled ids. Queries return these same
        /// instances.
        /// </summary>
        public List<BaseData> Data = new List<BaseData>();

        private MasterStorage masterStorage;
        /// <summary>
        /// Entities loaded from MasterStorage. ExtractPlugins passes this same list on as items, so
        /// UpdateFieldData changes these entities in place.
        /// </summary>
        private List<RSEntity> entityData = new List<RSEntity>();
        private ISystemManager system;
        /// <summary>
        /// Released by the first GetChangedDataItems call and null after it.
        /// </summary>
        private List<BaseData> startupCache = new List<BaseData>();
        private ILog log;

        /// <summary>
        /// A new Guid is built on each read, but always from the same text, so the id is stable.
        /// GenerateData stamps it as Source on every record it creates.
        /// </summary>
        public Guid ComponentId => new Guid("B8448074-E7A4-4115-BBE5-876DA3A5E487");
        public string ComponentCaption => "DefinitionDataManager";
        public string ComponentDescription => "";

        /// <summary>
        /// Four settings, each tagged with this component's id; the Value strings are the defaults
        /// handed to the host.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>
            {
                new ComponentSetting
                {
                    ComponentID = ComponentId,
                    Id = new Guid("793af8e5-b816-4241-96d0-e696db6a2412"),
                    SettingName = "dbUserName",
                    Value = "sa"
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId,
                    Id = new Guid("8c9ac8cb-23dd-4355-be0f-a563716e6803"),
                    SettingName = "dbPassword",
                    Value = ""
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId,
                    Id = new Guid("5a23d8ce-02aa-4840-b0e7-d91985f32394"),
                    SettingName = "dbSQLServerURL",
                    Value = ""
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId,
                    Id = new Guid("2fbd6268-a787-423b-80bc-baa28d2d41a7"),
                    SettingName = "dbDatabaseName",
                    Value = ""
                }
            };
        }

        /// <summary>
        /// Must run before any query, because Definitions and Data are only filled at its end.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            this.system = system;
            log = system.Log;

            var directoryPath = Directory.GetFiles(this.system.GetBaseDirectory() + "MasterVersion", "DefinitionModel").FirstOrDefault();

            masterStorage = new MasterStorage(log, null, directoryPath, true, false);
            entityData = masterStorage.LoadEntities();
            GetDataFromRSEntity();
        }

        public IComponent Clone()
        {
            // The new instance is uninitialized: its lists stay empty until its own
            // InitializeComponent runs.
            return new DefinitionDataManager();
        }

        /// <summary>
        /// Writes through the host log with ComponentCaption as the source, at Info level unless
        /// told otherwise.
        /// </summary>
        private void Log(string message, LogItemType logLevel = LogItemType.Info)
        {
            log.Write(logLevel, message, ComponentCaption);
        }

        public bool ReadOnlyDataManager()
        {
            // Always true, and the save methods below match this by keeping nothing.
            return true;
        }

        public List<BaseDefinition> GetDefinitions()
        {
            // Returns the live list, not a copy, so changes made by a caller show in later calls.
            return Definitions;
        }

        public List<BaseData> GetAllDataItems()
        {
            return Data;
        }

        /// <summary>
        /// Adds instanceId to the Guid list held by the entity's fieldID field, changing the
        /// entity's own list. Nothing happens if the entity lacks that field or its value is null,
        /// and an id already present is not added twice. A value that is not a List&lt;Guid&gt;
        /// makes the cast throw; the exception is logged and swallowed, so the caller's loop goes
        /// on.
        /// </summary>
        private void UpdateFieldData(RSEntity item, Guid fieldID, Guid instanceId)
        {
            try
            {
                if (item.FieldData.ContainsKey(fieldID))
                {
                    var value = item.FieldData[fieldID].DataValue;
                    if (value != null)
                    {
                        var list = (List<Guid>)value;
                        if (!list.Contains(instanceId))
                        {
                            list.Add(instanceId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.UnhandledException(e, ComponentCaption);
            }
        }

        /// <summary>
        /// The order matters. Definitions must be assigned before the second GenerateData call,
        /// because GenerateData runs the reference back-fill only when Definitions is non-empty.
        /// The first call therefore flattens only the definition entities, with that pass skipped.
        /// </summary>
        private void GetDataFromRSEntity()
        {
            List<RSEntity> definitions;
            List<RSEntity> items;
            ExtractInterestingData(out definitions, out items);
            Definitions = GenerateDefinitions(definitions);
            Data = GenerateData(items);
        }

        /// <summary>
        /// Flattens the definition entities through GenerateData, then rebuilds typed definitions
        /// from those records, entity definitions first and field definitions after. For example,
        /// an RSFieldDefinition entity with five fields gives one EntityData and five FieldData
        /// records, which turn back into one FieldDefinition.
        /// </summary>
        private List<BaseDefinition> GenerateDefinitions(List<RSEntity> definitions)
        {
            var def = new List<BaseDefinition>();
            var newDef = GenerateData(definitions);
            def.AddRange(ConvertRSEntityToEntityDefinition(newDef.OfType<EntityData>().Where(x =>
                    x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList(),
                newDef.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList()));
            def.AddRange(ConvertRSEntityToFieldDefinition(
                newDef.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList(),
                newDef.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList()));
            return def;
        }

        /// <summary>
        /// Pairs each entity definition with the field records whose EntityId matches it and reads
        /// named values from them. String values fall back to an empty string. Published,
        /// IsReadOnly and IsDimension are parsed from the value's text with bool.Parse, so each
        /// must be present with text such as True or False; a missing field or other text throws
        /// and ends the whole conversion.
        /// </summary>
        private static List<BaseDefinition> ConvertRSEntityToEntityDefinition(List<EntityData> definitionEntities,
            List<FieldData> newFields)
        {
            return (from b in (from e in definitionEntities
                                   .Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition)
                               select new
                               {
                                   e,
                                   field = newFields
                                       .Where(x => x.EntityId == e.Id)
                               })
                    select new
                    {
                        // Takes the first Guid of the first BaseTypeId field; a missing field
                        // gives Guid.Empty. An empty list or a null value also gives Guid.Empty.
                        r = b,
                        baseTypeId = b.field.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSEntityDefinition_BaseTypeId)
                            .Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault())
                            .FirstOrDefault() ?? Guid.Empty
                    }
                    into b
                    select new EntityDefinition
                    {
                        // A definition with no base type is its own base. For Id A and no
                        // BaseTypeId field, BaseTypeId becomes A.
                        Id = b.r.e.Id,
                        BaseTypeId = b.baseTypeId != Guid.Empty ? b.baseTypeId : b.r.e.Id,
                        Caption = (string)b.r.field.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSEntityDefinition_Caption)
                            .Select(x => x.DataValue)
                            .FirstOrDefault() ?? "",
                        Published = bool.Parse(b.r.field.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSEntityDefinition_Published)
                            .Select(x => x.DataValue)
                            .FirstOrDefault().ToString()),
                        IsReadOnly = bool.Parse(
                            b.r.field.Where(x =>
                                    x.FieldDefinitionId ==
                                    RSEntityTypes
                                        .RSEntityDefinition_IsReadOnly)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                        IsDimension = bool.Parse(b.r.field.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSEntityDefinition_IsDimension)
                            .Select(x => x.DataValue)
                            .FirstOrDefault()
                            .ToString()),
                        Source = RSEntityTypes.RSPluginManager,
                        Disabled = b.r.e.Disabled
                    }).ToList<BaseDefinition>();
        }

        /// <summary>
        /// Groups the field records by owning entity and inner-joins the groups to the
        /// field-definition entities, so a field definition with no field records yields no
        /// FieldDefinition. Each matched group becomes one FieldDefinition, with its properties
        /// read by field definition id.
        /// </summary>
        private static List<BaseDefinition> ConvertRSEntityToFieldDefinition(List<EntityData> definitionEntities,
            List<FieldData> newFields)
        {
            var newDefinitions = new List<BaseDefinition>();

            // Groups are never empty, so FirstOrDefault().EntityId always equals the group key.
            foreach (var group in (from g in newFields
                                       .GroupBy(f => f.EntityId)
                                   join d in
                                       definitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition)
                                           .ToList()
                                       on g.FirstOrDefault().EntityId equals d.Id
                                   select new
                                   {
                                       d,
                                       g
                                   }).ToList())
            {
                var fields = group.g;
                // Takes the first Guid of the EntityTypeId list, and an empty list gives
                // Guid.Empty. The field must be present: otherwise the outer FirstOrDefault yields
                // null, and calling FirstOrDefault on a null list throws.
                var entityTypeId = ((List<Guid>)fields.Where(x =>
                        x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EntityTypeId).Select(x => x.DataValue)
                    .FirstOrDefault()).FirstOrDefault();
                // Follows the same rule as EntityTypeId, applied to the DataTypeId list.
                var dataTypeId = ((List<Guid>)fields.Where(x =>
                        x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DataTypeId).Select(x => x.DataValue)
                    .FirstOrDefault()).FirstOrDefault();

                // Typed as BaseDefinition, so setting EndPointId below needs a cast back to
                // FieldDefinition. The boolean flags follow the same bool.Parse rule as entity
                // definitions, so each must be present. ExecutionType and Order instead default to
                // 0 when the field or its value is missing, but any text they do have must still
                // parse as a number.
                BaseDefinition nde = new FieldDefinition
                {
                    Id = group.d.Id,
                    EntityTypeId = entityTypeId,
                    DataTypeId = dataTypeId,
                    Caption =
                        (string)fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Caption)
                            .Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Category =
                        (string)fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Category)
                            .Select(x => x.DataValue).FirstOrDefault() ?? "",
                    DestinationCaption =
                        (string)fields.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSFieldDefinition_DestinationCaption).Select(x => x.DataValue)
                            .FirstOrDefault() ?? "",
                    Published =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Published)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    IsReference =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReference)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    ManyReference =
                        bool.Parse(
                            fields
                                .Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReference)
                                .Select(x => x.DataValue).FirstOrDefault().ToString()),
                    IsCaption =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCaption)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    IsRequired =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsRequired)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    IsUnique =
                        bool.Parse(fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsUnique)
                            .Select(x => x.DataValue).FirstOrDefault()
                            .ToString()),
                    IsAction =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsAction)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    IsWorkFlow =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsWorkFlow)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    IsCalculatedField =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCalculatedField)
                                .Select(x => x.DataValue).FirstOrDefault().ToString()),
                    AutoGenerateField =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateField)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    CalculationQuery =
                        (string)fields.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSFieldDefinition_CalculationQuery)
                            .Select(x => x.DataValue).FirstOrDefault() ?? "",
                    ManyReferenceEndPoint =
                        bool.Parse(
                            fields.Where(x =>
                                    x.FieldDefinitionId ==
                                    RSEntityTypes
                                        .RSFieldDefinition_IsManyReferenceEndPoint)
                                .Select(x => x.DataValue).FirstOrDefault().ToString()),
                    IsReadOnly =
                        bool.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReadOnly)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    GuiEditor =
                        (string)fields.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSFieldDefinition_GuiEditor)
                            .Select(x => x.DataValue).FirstOrDefault() ?? "",
                    DefaultValue =
                        (string)fields.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSFieldDefinition_DefaultValue).Select(x => x.DataValue)
                            .FirstOrDefault() ?? "",
                    Description =
                        (string)fields.Where(x =>
                                x.FieldDefinitionId ==
                                RSEntityTypes.RSFieldDefinition_Description).Select(x => x.DataValue)
                            .FirstOrDefault() ?? "",
                    ExecutionType =
                        int.Parse(
                            fields.Where(x =>
                                    x.FieldDefinitionId ==
                                    RSEntityTypes.RSFieldDefinition_ExecutionType)
                                .Select(x => x.DataValue?.ToString()).FirstOrDefault() ?? "0"),
                    AutoGenerateFieldEndPoint =
                        bool.Parse(
                            fields.Where(x =>
                                    x.FieldDefinitionId ==
                                    RSEntityTypes
                                        .RSFieldDefinition_AutoGenerateFieldEndPoint)
                                .Select(x => x.DataValue).FirstOrDefault()
                                .ToString()),
                    Order =
                        long.Parse(
                            fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Order).Select(x => x.DataValue?.ToString())
                                .FirstOrDefault() ?? "0")
                };


                // EndPointId is only set from a non-null value with non-empty text; otherwise it
                // keeps the FieldDefinition default. Non-empty text that is not a Guid makes the
                // constructor throw a FormatException.
                var valNullOrEmpty = fields.Where(x =>
                        x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EndpointId).Select(x => x.DataValue)
                    .FirstOrDefault();
                if (valNullOrEmpty != null && valNullOrEmpty.ToString() != "")
                {
                    ((FieldDefinition)nde).EndPointId = new Guid(valNullOrEmpty.ToString());
                }

                // Every field definition built here gets the same plugin source, depends on that
                // plugin, and takes Disabled from its definition entity.
                nde.Source = RSEntityTypes.RSPluginManager;

                nde.Disabled = group.d.Disabled;
                nde.PluginDependencies.Add(RSEntityTypes.RSPluginManager);

                newDefinitions.Add(nde);
            }

            return newDefinitions;
        }

        private void ExtractInterestingData(out List<RSEntity> definitions, out List<RSEntity> items)
        {
            // Only delegates to ExtractPlugins.
            ExtractPlugins(out definitions, out items);
        }

        private void ExtractPlugins(out List<RSEntity> definitions, out List<RSEntity> items)
        {
            // definitions holds only entity and field definition entities. items is entityData
            // itself, not a copy, so it also includes those definition entities.
            definitions =
                entityData.Where(
                    x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition ||
                        x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList();


            items = entityData;
        }

        /// <summary>
        /// Flattens entities into one EntityData per entity, each followed by one FieldData per
        /// field. When Definitions is non-empty, it first back-fills references into the entities
        /// themselves, so the lists copied into the records already contain the added ids.
        /// </summary>
        private List<BaseData> GenerateData(List<RSEntity> items)
        {
            var newData = new List<BaseData>();

            if (Definitions.Count > 0)
            {
                // Reference field definitions keyed by their own Id, used to spot a field that
                // holds the forward side of a reference.
                var referenceDefinitions = Definitions.OfType<FieldDefinition>().Where(x => x.IsReference)
                    .ToDictionary(x => x.Id, x => x);


                // This is keyed by EndPointId instead of Id, so a field can be found through the
                // definition whose endpoint it is. Definitions without an EndPointId are left out.
                // ToDictionary throws ArgumentException if two reference definitions share a
                // non-empty EndPointId. That exception is raised outside the try below.
                var manyRefDef =
                    Definitions.OfType<FieldDefinition>().Where(x => x.IsReference && x.EndPointId != Guid.Empty).ToDictionary(x => x.EndPointId,
                        x => x);

                try
                {
                    // Entities indexed by Id, keeping the first one when ids repeat, so duplicate
                    // ids do not throw at this step.
                    var lookupData = items
                        .GroupBy(x => x.Id)
                        .Select(group => group.First())
                        .ToDictionary(x => x.Id, x => x);

                    foreach (var item in items)
                    {
                        foreach (var field in item.FieldData.Values)
                        {
                            if (field.DataValue is List<Guid>)
                            {
                                // Forward case: for a single reference whose far side is an
                                // endpoint, the owner's id is added to the referenced entity's
                                // field def.EndPointId. For example, entity E whose field holds
                                // [T] adds E to T's list under def.EndPointId.
                                if (referenceDefinitions.ContainsKey(field.FieldDefinitionId))
                                {
                                    var def = referenceDefinitions[field.FieldDefinitionId];
                                    if (def.ManyReference == false &&
                                        def.ManyReferenceEndPoint == true)
                                    {
                                        // Only the first referenced id is followed. An empty list
                                        // gives Guid.Empty, which matches no entity, so nothing is
                                        // written.
                                        var id = (field.DataValue as List<Guid>).FirstOrDefault();
                                        if (lookupData.ContainsKey(id))
                                        {
                                            UpdateFieldData(lookupData[id], def.EndPointId, item.Id);
                                        }
                                    }
                                }
                                else if (manyRefDef.ContainsKey(field.FieldDefinitionId))
                                {
                                    var def = manyRefDef[field.FieldDefinitionId];
                                    if (def.ManyReferenceEndPoint == false && def.ManyReference == true)
                                    {
                                        // As above, only the first id is followed, and an empty
                                        // list writes nothing.
                                        var id = (field.DataValue as List<Guid>).FirstOrDefault();
                                        if (lookupData.ContainsKey(id))
                                        {
                                            UpdateFieldData(lookupData[id], def.Id, item.Id);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the pass is logged. Then every entity that shares its Id with
                    // another is written to the log, and the exception is rethrown, so
                    // initialization stops.
                    log.UnhandledException(e, ComponentCaption);
                    foreach (var itemGroup in items.GroupBy(x => x.Id).Where(x => x.Count() > 1))
                    {
                        foreach (var groupItem in itemGroup)
                        {
                            Log(
                                $"d.EntityTypeId: {groupItem.EntityTypeId}, d.BaseTypeId {groupItem.BaseTypeId}, d.Disabled {groupItem.Disabled}, d.Id {groupItem.Id}");
                        }
                    }

                    throw;
                }
            }

            // Runs whether or not the back-fill ran.
            foreach (var item in items)
            {
                newData.Add(new EntityData
                {
                    EntityTypeId = item.EntityTypeId,
                    Id = item.Id,
                    PluginDefined = true,
                    Source = ComponentId
                });

                foreach (var field in item.FieldData.Values)
                {
                    // Guid lists are copied, so later changes to an entity's list no longer reach
                    // this record; other values are shared as they are.
                    newData.Add(new FieldData
                    {
                        DataValue = field.DataValue is List<Guid> ? ((List<Guid>)field.DataValue).ToList() : field.DataValue,
                        EntityId = item.Id,
                        EntityTypeId = item.EntityTypeId,
                        FieldDefinitionId = field.FieldDefinitionId,
                        Source = ComponentId,
                        PluginDefined = true
                    });
                }
            }

            return newData;
        }

        /// <summary>
        /// The first call clears and drops startupCache, and later calls find it null. Every call
        /// returns an empty list, so no changes are ever reported.
        /// </summary>
        public List<BaseData> GetChangedDataItems(List<RSEntity> existingModel)
        {
            if (startupCache != null)
            {
                startupCache.Clear();
                startupCache = null;
            }

            return new List<BaseData>();
        }

        public List<Guid> SaveDefinitionItems(List<BaseDefinition> definitions)
        {
            // Stores nothing and reports no saved ids.
            return new List<Guid>();
        }

        public List<Guid> SaveDataItems(List<BaseData> data)
        {
            // Stores nothing but echoes each item's ChangeGuid, in order, as if it had been saved;
            // a null list throws.
            return data.Select(x => x.ChangeGuid).ToList();
        }

        /// <summary>
        /// Builds the result from four independent sections, each active only when its id list is
        /// non-empty, appended in this order: entities, value fields, base references, remote
        /// references. Sections can overlap, so a field matching both value and base-reference ids
        /// appears twice. Returned records are the instances held in Data, except the remote ones,
        /// which are built here.
        /// </summary>
        public List<BaseData> GetAllDataItemsOfEntityType(List<Guid> entityTypeIDs,
            List<Guid> valueFieldDefinitionIDs,
            List<Guid> baseReferenceFieldDefinitionIDs, List<Guid> remoteReferenceFieldDefinitionIDs)
        {
            var newData = new List<BaseData>();

            if (entityTypeIDs.Count > 0)
            {
                // Join emits one row per match, so an id repeated in entityTypeIDs returns the
                // same entity record twice.
                var list =
                    Data.OfType<EntityData>().Join(entityTypeIDs, b => b.EntityTypeId, e => e, (b, e) => b).ToList();
                if (list.Count > 0)
                {
                    newData.AddRange(list);
                }
            }

            if (valueFieldDefinitionIDs.Count > 0)
            {
                var list = Data.OfType<FieldData>()
                    .Join(valueFieldDefinitionIDs, b => b.FieldDefinitionId, e => e, (b, e) => b).ToList();
                if (list.Count > 0)
                {
                    newData.AddRange(list);
                }
            }

            if (baseReferenceFieldDefinitionIDs.Count > 0)
            {
                // Unlike the value section, base references are limited to entities of the
                // requested types.
                var list = Data.OfType<FieldData>().Where(b => entityTypeIDs.Contains(b.EntityTypeId))
                    .Join(baseReferenceFieldDefinitionIDs, b => b.FieldDefinitionId, e => e, (b, e) => b)
                    .ToList();
                if (list.Count > 0)
                {
                    newData.AddRange(list);
                }
            }

            if (remoteReferenceFieldDefinitionIDs.Count > 0)
            {
                // Remote references come from entities of other types whose reference fields point
                // into the requested data.
                var targetFields = Data.OfType<FieldData>().Where(b => !entityTypeIDs.Contains(b.EntityTypeId))
                    .Join(remoteReferenceFieldDefinitionIDs, b => b.FieldDefinitionId, e => e, (b, e) => b)
                    .ToList();

                // Expands each Guid list into one owner-to-target pair per referenced id.
                var references = new List<RemoteRawReferences>();
                foreach (var field in targetFields)
                {
                    if (field.DataValue is List<Guid>)
                    {
                        foreach (var dataId in field.DataValue as List<Guid>)
                        {
                            var newReference = new RemoteRawReferences
                            {
                                Entity = field.EntityId,
                                ReferenceEntity = dataId,
                                FieldData = field
                            };
                            references.Add(newReference);
                        }
                    }
                }

                // Pairs are grouped by target and field definition into one endpoint record on the
                // target that lists its owners. For example, if A and B each hold field F with
                // [X], the result is one FieldData on X for F with value [A, B]. EntityTypeId is
                // not set on these records.
                var list = references
                    .GroupBy(e => new
                    {
                        r = e.ReferenceEntity,
                        f = e.FieldData.FieldDefinitionId,
                    }).Select(g => new FieldData
                    {
                        EntityId = g.First().ReferenceEntity,
                        FieldDefinitionId = g.First().FieldData.FieldDefinitionId,
                        DataValue =
                            g.Select(x => x.Entity).ToList(),
                        Source = ComponentId, PluginDefined = false,
                        referenceEndPoint = true
                    }).ToList<BaseData>();
                if (list.Count > 0)
                {
                    newData.AddRange(list);
                }
            }

            return newData;
        }

        private class FieldValue
        {
            public Guid FieldDefinitionId { get; set; }
            public Guid EntityInstanceId { get; set; }
            public Object Value { get; set; }

            public bool IsReferenceEndpoint { get; set; }
        }

        /// <summary>
        /// One owner-to-target pair together with the field record it came from, grouped in the
        /// remote reference section.
        /// </summary>
        private class RemoteRawReferences
        {
            public Guid Entity { get; set; }
            public Guid ReferenceEntity { get; set; }
            public FieldData FieldData { get; set; }
        }
    }
}
