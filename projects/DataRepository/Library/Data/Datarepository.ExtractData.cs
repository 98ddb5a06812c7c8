/*
 * Turns flat lists of entity and field records into RSEntity objects shaped by the stored type
 * definitions, and builds such record lists for a data type. ExtractData drops duplicate entities
 * and pairs each remaining entity with its definition and its field records. It then asks
 * GetDataValue for one value per column of the type. GetDataValue resolves plain values and
 * reference lists, and shares the ReplacedReferences map between calls: single-reference columns
 * add pairs to it, and many-reference columns later subtract those instance IDs from their lists,
 * so the order in which columns and entities are processed affects the result. AddDataType
 * produces records in the same EntityData/FieldData form that ExtractData reads.
 */
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.Data.Definition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        #region function
        /// <summary>
        /// The two inner joins below drop any entity whose type ID has no definition and any entity
        /// with no field records at all; an empty input gives an empty list.
        /// </summary>
        private List<RSEntity> ExtractData(List<BaseData> data)
        {
            var entities = data.OfType<EntityData>().ToList();
            var fields = data.OfType<FieldData>().ToList();
            List<RSEntity> result = new List<RSEntity>();
            List<RSMetaEntity> definitions = _dataStore.Definitions.GetList();
            Guid defaultManagerGuid = _systemManager.DefaultDataManager.ComponentId;
            // Every built entity gets this as its Source; with no preferred plugin manager the
            // default manager's ID is used.
            Guid preferedPluginManagerGuid = (_systemManager.PreferedPluginManager != null) ? _systemManager.PreferedPluginManager.ComponentId : defaultManagerGuid;
            // Read once so that all entities from one call share the same CreateDate.
            var createDate = DateTime.Now;
            // Keeps the first record for each Id and ignores later duplicates; for example,
            // records with Ids A, B, A give the first A, then B.
            var distinctEntities = entities.GroupBy(e => e.Id).Select(g => g.FirstOrDefault()).ToList();
            // One group per entity ID; fields are not deduplicated, so a column can have several
            // records in a group.
            var distinctFieldsGrouped = fields.GroupBy(f => f.EntityId).Select(g => new
            {
                EntityId = g.FirstOrDefault().EntityId,
                g = g
            }).ToList();
                  

            // The first join matches EntityTypeId to a definition ID and the second matches the
            // entity Id to a field group; both keep the order of distinctEntities.
            var refinedEntities = distinctEntities.Join(definitions, e => e.EntityTypeId, definition => definition.ID, (CurrentEntity, CurrentType) => new
            {
                CurrentEntity = CurrentEntity,
                CurrentType = CurrentType
            }).Join(distinctFieldsGrouped, c => c.CurrentEntity.Id, CurrentFields => CurrentFields.EntityId, (c, CurrentFields) => new
            {
                CurrentEntity = c.CurrentEntity,
                CurrentFields = CurrentFields.g,
                CurrentType = c.CurrentType
            }).ToList();

            var entityDefinition = _dataManagers.Where(x => x.ComponentId == RSEntityTypes.RSDefinitionDataManager);
            if (entityDefinition.Count() > 0)
            {
                Guid dataManagerGuid = entityDefinition.FirstOrDefault().ComponentId;
                // Builds one RSField per column of the type, keyed by column ID, even where the
                // entity has no record for that column; ToDictionary throws if two columns share
                // an ID.
                result = refinedEntities.Select(c => new
                {
                    CurrentEntity = c,
                    CurrentFields = c.CurrentType.Columns.Values.ToDictionary(o => o.ID, o =>
                    {
                        // With several records for a column, only the first is passed as the
                        // current field, while GetDataValue still sees all of the entity's records
                        // through c.CurrentFields.
                        var CurrentField = c.CurrentFields.Where(x => x.FieldDefinitionId == o.ID).FirstOrDefault();
                        // Columns are visited in Columns.Values order, and that order decides
                        // which single-reference pairs already sit in ReplacedReferences when a
                        // many-reference column is resolved.
                        var value = GetDataValue(CurrentField, o, c.CurrentFields, c.CurrentEntity.Id, defaultManagerGuid);
                        return new RSField()
                        {
                            FieldDefinitionId = o.ID,
                            DataValue = value
                        };
                    })
                }).Where(c => c.CurrentFields.Count == c.CurrentEntity.CurrentType.Columns.Count)
                .Select(c =>
                {                   
                    return new RSEntity()
                    {
                        CreateDate = createDate,
                        Source = preferedPluginManagerGuid,
                        Id = c.CurrentEntity.CurrentEntity.Id,
                        EntityTypeId = c.CurrentEntity.CurrentType.ID,
                        BaseTypeId = c.CurrentEntity.CurrentType.BaseTypeID,
                        FieldData = c.CurrentFields
                    };
                }).ToList();
            }
            else
            {
                result = refinedEntities.Select(c => new
                {
                    CurrentEntity = c,
                    CurrentFields = c.CurrentType.Columns.Values.ToDictionary(o => o.ID, o =>
                    {
                        var CurrentField = c.CurrentFields.Where(x => x.FieldDefinitionId == o.ID).FirstOrDefault();
                        var value = GetDataValue(CurrentField, o, c.CurrentFields, c.CurrentEntity.Id, defaultManagerGuid);
                        return new RSField()
                        {
                            FieldDefinitionId = o.ID,
                            DataValue = value
                        };
                    })
                }).Where(c => c.CurrentFields.Count == c.CurrentEntity.CurrentType.Columns.Count)
                .Select(c =>
                {                   
                    return new RSEntity()
                    {
                        CreateDate = createDate,
                        Source = preferedPluginManagerGuid,
                        Id = c.CurrentEntity.CurrentEntity.Id,
                        EntityTypeId = c.CurrentEntity.CurrentType.ID,
                        BaseTypeId = c.CurrentEntity.CurrentType.BaseTypeID,
                        FieldData = c.CurrentFields
                    };
                }).ToList();
            }
            return result;
        }
       
        /// <summary>
        /// Returns the value for one column of one entity. Plain and single-reference columns get
        /// the raw DataValue and many-reference columns a distinct List&lt;Guid&gt;. A reference
        /// column with no record gets an empty List&lt;Guid&gt; and a plain column with no record
        /// gets null.
        /// </summary>
        private object GetDataValue(FieldData CurrentField, RSMetaField field, IEnumerable<FieldData> currentDataFields, Guid CurrentEntityID, Guid defaultManagerGuid)
        {
            object result = null;
            if(CurrentField != null)
            {
                if (field.IsReference && field.ManyReference == false)
                {
                    result = CurrentField.DataValue;

                    // Pairs are recorded only when the entity has more than one field record; with
                    // a single record nothing is added.
                    if(currentDataFields.Count()>1)
                    {
                        // This filter keeps null or Guid values; a null value gives an empty
                        // instance ID.
                        var onlyreferences = currentDataFields.Where(x => x.DataValue == null || x.DataValue is Guid).ToList();

                        // Every record of the entity that passes the filter, from any column, is
                        // stored under this column's ReferenceEndpointID and tagged with the
                        // current entity's Id.
                        foreach(var reference in onlyreferences)
                        {
                            ReferencePair ReferencePair = new ReferencePair()
                            {
                                InstanceID = reference.DataValue is Guid ? (Guid)reference.DataValue : Guid.Empty,
                                ReferenceID = CurrentEntityID
                            };

                            // The first pair for an endpoint creates its list; later pairs are
                            // appended, and duplicates are kept.
                            if (!ReplacedReferences.ContainsKey(field.ReferenceEndpointID))
                            {
                                ReplacedReferences.Add(field.ReferenceEndpointID, new List<ReferencePair>() { ReferencePair });
                            }
                            else
                            {
                                ReplacedReferences[field.ReferenceEndpointID].Add(ReferencePair);
                            }
                        }
                    }
                   
                }
                else if (field.IsReference)
                {
                    List<Guid> removedguids = new List<Guid>();
                    
                    
                    // Pairs are looked up under this column's own ID, where single-reference
                    // columns whose ReferenceEndpointID equals it have stored them.
                    if(ReplacedReferences.ContainsKey(field.ID))
                    {
                        // Only pairs tagged with this entity's Id count as removed.
                        removedguids = ReplacedReferences[field.ID].Where(x => x.ReferenceID == CurrentEntityID).Select(xs => xs.InstanceID).ToList();
                    }

                    // Only this column's field records are read. A record whose value is not a
                    // List<Guid> adds nothing.
                    List<Guid> guids = currentDataFields.Where(x => x.FieldDefinitionId == field.ID).SelectMany(x => x.DataValue as List<Guid> ?? new List<Guid>()).Distinct().ToList();

                    // For example, records holding [A, B] and [B, C] give guids [A, B, C]; with
                    // removed [B] the result is [A, C].
                    if(removedguids.Count > 0)
                    {
                        result = guids.Except(removedguids).ToList();
                    }
                    else
                    {
                        result = guids;
                    }
                }
                else
                {
                    // Plain columns return the stored value with no conversion.
                    result = CurrentField.DataValue;
                }
            }
            else if (field.IsReference)
            {
                // A reference column always gets a list, so callers see an empty list rather than
                // null.
                result = new List<Guid>();
            }
            return result;
        }

        /// <summary>
        /// Builds the records for one data type as an entity of type RSEntityDefinition with Id
        /// guid. The list holds eight field records followed by the EntityData itself, all sharing
        /// that Id.
        /// </summary>
        private List<BaseData> AddDataType(Guid guid, string caption, List<EntityDefinition> entityDefinitions, List<FieldDefinition> fieldDefinitions)
        {
            List<BaseData> data = new List<BaseData>();
            EntityData entity = new EntityData()
            {
                EntityTypeId = RSEntityTypes.RSEntityDefinition,
                Id = guid,

            };
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_Caption,
                DataValue = caption,
                EntityTypeId = RSEntityTypes.RSEntityDefinition,
                EntityId = entity.Id
            });
            // Boolean flags go through _serializer, while the caption is stored as the plain
            // string; the type is set read-only, published and not a dimension.
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_IsReadOnly,
                DataValue = _serializer.SerializeObject(true),
                EntityTypeId = RSEntityTypes.RSEntityDefinition,
                EntityId = entity.Id
            });
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_Published,
                DataValue = _serializer.SerializeObject(true),
                EntityTypeId = RSEntityTypes.RSEntityDefinition,
                EntityId = entity.Id
            });
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_IsDimension,
                DataValue = _serializer.SerializeObject(false),
                EntityTypeId = RSEntityTypes.RSEntityDefinition,
                EntityId = entity.Id
            });
            // The base type list holds the type's own guid.
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_BaseTypeId,
                DataValue = new List<Guid>() { guid },
                EntityId = entity.Id,
                EntityTypeId = RSEntityTypes.RSEntityDefinition
            });
            // Child types are the entity definitions whose BaseTypeId equals this guid, and the
            // list is empty when none match.
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_ChildTypes,
                DataValue = entityDefinitions.Where(x => x.BaseTypeId == entity.Id).Select(x => x.Id).ToList(),
                EntityId = entity.Id,
                EntityTypeId = RSEntityTypes.RSEntityDefinition
            });
            // Holds the IDs of field definitions whose DataTypeId is this guid.
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_DataTypeChilds,
                DataValue = fieldDefinitions.Where(x => x.DataTypeId==entity.Id).Select(x=>x.Id).ToList(),
                EntityId = entity.Id,
                EntityTypeId = RSEntityTypes.RSEntityDefinition
            });
            // The type starts with an empty field definition list.
            data.Add(new FieldData()
            {
                FieldDefinitionId = RSEntityTypes.RSEntityDefinition_FieldDefinitions,
                DataValue = new List<Guid>(),
                EntityId = entity.Id,
                EntityTypeId = RSEntityTypes.RSEntityDefinition
            });
            // The entity is added after its fields; ExtractData separates records by type, so this
            // order does not change its result.
            data.Add(entity);
            return data;
        }
     
        #endregion
    }
}
