/*
 * Turns stored definition records into the runtime meta model: entity and field definitions become
 * RSMetaEntity objects whose Columns hold the fields an entity declares, inherits or is referenced
 * by. GenerateData first flattens RSEntity items into EntityData and FieldData records. The two
 * Convert methods then read those records back into EntityDefinition and FieldDefinition objects,
 * looking up each value under a well-known field definition id. BuildDefinitionModel takes such
 * definition lists, resolves each entity's chain of base types with GetBaseTypes, adds generated
 * part reference fields and assembles the columns. The class has no fields, so nothing is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Definition;
using Newtonsoft.Json;

namespace Library.MasterStorage
{
    public class MetaEntityBuilder
    {
        /// <summary>
        /// Produces one RSMetaEntity per distinct entity id. When an id occurs more than once, the
        /// copy with PluginDefined false supplies the values, falling back to the first copy, while
        /// PluginDependencies from all copies are concatenated; fields are chosen the same way per
        /// field id. The generated part fields are added to the caller's fieldDefinitions list
        /// itself, so they remain there after the call. All columns of one entity must have
        /// distinct IDs, since ToDictionary throws ArgumentException on a repeated key.
        /// </summary>
        public List<RSMetaEntity> BuildDefinitionModel(List<EntityDefinition> entityDefinitions, List<FieldDefinition> fieldDefinitions)
        {
            var result = new List<RSMetaEntity>();

            // Maps each entity id to its own id followed by the ids of all its ancestors. A field
            // belongs to an entity when the field's EntityTypeId is in this list, which is how
            // inherited fields reach subtypes.
            var baseTypeCollection = new Dictionary<Guid, List<Guid>>();
            // Duplicate entity ids are collapsed, preferring a copy that is not plugin defined,
            // before base types are resolved. The full list is kept for the final grouping.
            var allEntityDefinitions = entityDefinitions;
            entityDefinitions = entityDefinitions.GroupBy(e => e.Id).Select(g => g.FirstOrDefault(x => x.PluginDefined == false) ?? g.FirstOrDefault()).ToList();

            foreach (var entity in entityDefinitions)
            {
                var types = new List<Guid>();
                // For C with base B, and B with base A, where A is its own base, types becomes [C,
                // B, A, RSDataProxyItem]; if A were RSEventProxyItem the list would end at A.
                GetBaseTypes(entityDefinitions, entity, types);

                // Dictionary.Add throws on a repeated key, which cannot happen here because the
                // list was deduplicated by id just above.
                baseTypeCollection.Add(entity.Id, types);
            }

            // FirstOrDefault yields null when no RSPart definition was passed in, and then no part
            // fields are generated at all.
            var RSPartDefinition = entityDefinitions.Where(x => x.Id == RSEntityTypes.RSPart).FirstOrDefault();

            if (RSPartDefinition != null)
            {
                // Picks every other entity that is the root of its own hierarchy (BaseTypeId equal
                // to Id) or derives directly from one of the two proxy item types. Entities deeper
                // in a chain get no part field of their own.
                foreach (var item in entityDefinitions.Where(x => x.Id != RSEntityTypes.RSPart
                && (x.BaseTypeId == x.Id || x.BaseTypeId == RSEntityTypes.RSViewModelProxyItem || x.BaseTypeId == RSEntityTypes.RSEventProxyItem)).ToList())
                {
                    // Adds a many-to-many reference from RSPart to the entity, captioned with the
                    // entity caption plus s, whose reverse side is captioned Parts. The field id
                    // and endpoint id keep the entity guid from its ninth character on and replace
                    // the first eight hex digits with a fixed prefix. The same entity therefore
                    // always yields the same pair of ids, and the two ids differ only in that
                    // prefix. Because this runs before the column queries, the new field appears
                    // as a reference for RSPart and its subtypes, and as an endpoint for the
                    // target entity and its subtypes.
                    fieldDefinitions.Add(AddNewFieldDefinitionField(RSPartDefinition.Id, item.Caption + "s", "Parts", item.Id, new Guid("70401be1" + item.Id.ToString().Substring(8)), new Guid("80401be1" + item.Id.ToString().Substring(8)), false, true, true, true, Guid.Empty, false, false));
                }
            }

            // Groups the full list rather than the deduplicated one, so that PluginDependencies of
            // every copy are merged. Columns come from three sets over the entity's chain in
            // baseTypeCollection. The first is non-reference fields declared on the entity or an
            // ancestor. The second is reference fields declared there, marked IsBaseReference. The
            // third is reference fields whose target is the entity or an ancestor, mirrored so
            // that ID is the EndPointId, DataType is the owning entity, and the caption,
            // ManyReference and AutoGenerate flags come from the endpoint side.
            return allEntityDefinitions.GroupBy(x => x.Id).Select(entity =>
            new {
                groupedEntity = entity,
                CurrentEntity = entity.FirstOrDefault(x => x.PluginDefined == false) ?? entity.FirstOrDefault()
            })
             .Select(e => new
             {
                 e.groupedEntity,
                 e.CurrentEntity,
                 CurrentFields = fieldDefinitions.Where(x => x.IsReference == false && baseTypeCollection[e.CurrentEntity.Id].Contains(x.EntityTypeId)).GroupBy(x => x.Id).Select(groupedField =>
                     new
                     {
                         groupedField,
                         CurrentField = groupedField.FirstOrDefault(x => x.PluginDefined == false) ?? groupedField.FirstOrDefault()
                     }
                 ).Select(field => new
                 {
                     field.CurrentField,
                     field.groupedField,
                     DestinationReference = baseTypeCollection[e.CurrentEntity.Id].Contains(field.CurrentField.DataTypeId) && field.CurrentField.DataTypeId != field.CurrentField.EntityTypeId
                 }).Select(field => new RSMetaField
                 {
                     ID = field.CurrentField.Id,
                     Caption = field.CurrentField.Caption,
                     DataType = field.CurrentField.DataTypeId,
                     CalculationQuery = field.CurrentField.CalculationQuery,
                     CreateDate = field.CurrentField.CreateDate,
                     IsCalculated = field.CurrentField.IsCalculatedField,
                     IsCaption = field.CurrentField.IsCaption,
                     IsReference = field.CurrentField.IsReference,
                     Required = field.CurrentField.IsRequired,
                     Unique = field.CurrentField.IsUnique,
                     LastUpdate = field.CurrentField.LastUpdate,
                     ManyReference = field.DestinationReference ? field.CurrentField.ManyReferenceEndPoint : field.CurrentField.ManyReference,
                     Published = field.CurrentField.Published,
                     Source = field.CurrentField.Source,
                     AutoGenerateField = field.CurrentField.AutoGenerateField,
                     Category = field.CurrentField.Category,
                     GuiEditor = field.CurrentField.GuiEditor,
                     DefaultValue = field.CurrentField.DefaultValue,
                     IsReadOnly = field.CurrentField.IsReadOnly,
                     Description = field.CurrentField.Description,
                     ExecutionType = field.CurrentField.ExecutionType,
                     IsAction = field.CurrentField.IsAction,
                     IsWorkFlow = field.CurrentField.IsWorkFlow,
                     AutoGenerateFieldEndPoint = field.CurrentField.AutoGenerateFieldEndPoint,
                     Order = field.CurrentField.Order,
                     PluginDependencies = field.groupedField.SelectMany(x => x.PluginDependencies).ToList()
                 }).ToList(),
                 CurrentReferences = fieldDefinitions.Where(x => x.IsReference == true && baseTypeCollection[e.CurrentEntity.Id].Contains(x.EntityTypeId)).GroupBy(x => x.Id).Select(groupedField =>
                     new
                     {
                         groupedField,
                         CurrentField = groupedField.FirstOrDefault(x => x.PluginDefined == false) ?? groupedField.FirstOrDefault()
                     }
                 ).Select(field => new RSMetaField
                 {
                     ID = field.CurrentField.Id,
                     ReferenceEndpointID = field.CurrentField.EndPointId,
                     Caption = field.CurrentField.Caption,
                     DataType = field.CurrentField.DataTypeId,
                     CalculationQuery = field.CurrentField.CalculationQuery,
                     CreateDate = field.CurrentField.CreateDate,
                     IsCalculated = field.CurrentField.IsCalculatedField,
                     IsCaption = field.CurrentField.IsCaption,
                     IsReference = field.CurrentField.IsReference,
                     Required = field.CurrentField.IsRequired,
                     Unique = field.CurrentField.IsUnique,
                     LastUpdate = field.CurrentField.LastUpdate,
                     ManyReference = field.CurrentField.ManyReference,
                     Published = field.CurrentField.Published,
                     Source = field.CurrentField.Source,
                     AutoGenerateField = field.CurrentField.AutoGenerateField,
                     Category = field.CurrentField.Category,
                     GuiEditor = field.CurrentField.GuiEditor,
                     DefaultValue = field.CurrentField.DefaultValue,
                     IsReadOnly = field.CurrentField.IsReadOnly,
                     IsAction = field.CurrentField.IsAction,
                     IsWorkFlow = field.CurrentField.IsWorkFlow,
                     PluginDependencies = field.groupedField.SelectMany(x => x.PluginDependencies).ToList(),
                     IsBaseReference = true,
                     ExecutionType = field.CurrentField.ExecutionType,
                     AutoGenerateFieldEndPoint = field.CurrentField.AutoGenerateFieldEndPoint,
                     Order = field.CurrentField.Order,
                     Description = field.CurrentField.Description,
                     CanBeExcluded = field.CurrentField.IsReference && field.CurrentField.ManyReference && !field.CurrentField.ManyReferenceEndPoint
                 }).ToList(),
                 CurrentReferenceEndpoints = fieldDefinitions.Where(x => x.IsReference == true && baseTypeCollection[e.CurrentEntity.Id].Contains(x.DataTypeId)).GroupBy(x => x.Id).Select(groupedField =>
                     new
                     {
                         groupedField,
                         CurrentField = groupedField.FirstOrDefault(x => x.PluginDefined == false) ?? groupedField.FirstOrDefault()
                     }
                 ).Select(field => new RSMetaField
                 {
                     ID = field.CurrentField.EndPointId,
                     ReferenceEndpointID = field.CurrentField.Id,
                     Caption = field.CurrentField.DestinationCaption,
                     DataType = field.CurrentField.EntityTypeId,
                     CalculationQuery = field.CurrentField.CalculationQuery,
                     CreateDate = field.CurrentField.CreateDate,
                     IsCalculated = field.CurrentField.IsCalculatedField,
                     IsCaption = field.CurrentField.IsCaption,
                     IsReference = field.CurrentField.IsReference,
                     Required = field.CurrentField.IsRequired,
                     Unique = field.CurrentField.IsUnique,
                     LastUpdate = field.CurrentField.LastUpdate,
                     ManyReference = field.CurrentField.ManyReferenceEndPoint,
                     Published = field.CurrentField.Published,
                     Source = field.CurrentField.Source,
                     AutoGenerateField = field.CurrentField.AutoGenerateFieldEndPoint,
                     Category = field.CurrentField.Category,
                     GuiEditor = field.CurrentField.GuiEditor,
                     DefaultValue = field.CurrentField.DefaultValue,
                     IsReadOnly = field.CurrentField.IsReadOnly,
                     IsAction = field.CurrentField.IsAction,
                     IsWorkFlow = field.CurrentField.IsWorkFlow,
                     PluginDependencies = field.groupedField.SelectMany(x => x.PluginDependencies).ToList(),
                     ExecutionType = field.CurrentField.ExecutionType,
                     AutoGenerateFieldEndPoint = field.CurrentField.AutoGenerateField,
                     Order = field.CurrentField.Order,
                     Description = field.CurrentField.Description,
                     CanBeExcluded = field.CurrentField.IsReference && !field.CurrentField.ManyReference && field.CurrentField.ManyReferenceEndPoint
                 }).ToList(),
                })
               .Select(e => new RSMetaEntity
               {
                   ID = e.CurrentEntity.Id,
                   BaseTypeID = e.CurrentEntity.BaseTypeId,
                   Caption = e.CurrentEntity.Caption,
                   CreateDate = e.CurrentEntity.CreateDate,
                   LastUpdate = e.CurrentEntity.LastUpdate,
                   Disabled = e.CurrentEntity.Disabled,
                   Published = e.CurrentEntity.Published,
                   IsReadOnly = e.CurrentEntity.IsReadOnly,
                   PluginDependencies = e.groupedEntity.SelectMany(x => x.PluginDependencies).ToList(),
                   Source = e.CurrentEntity.Source,
                   Columns = e.CurrentFields.Union(e.CurrentReferences).Union(e.CurrentReferenceEndpoints).ToDictionary(x => x.ID),
                   IsDimension = e.CurrentEntity.IsDimension
               }).ToList();
        }

        /// <summary>
        /// Appends definition.Id and then each ancestor found by following BaseTypeId through
        /// entityDefinitions, so the list runs from the entity up to its root. The walk stops
        /// quietly when a BaseTypeId has no matching definition. On reaching a root,
        /// RSDataProxyItem is appended unless the root is one of the two proxy item types or
        /// RSDataProxyItem is already present. It is already present when the root is
        /// RSDataProxyItem itself.
        /// </summary>
        private static void GetBaseTypes(List<EntityDefinition> entityDefinitions, EntityDefinition definition, List<Guid> types)
        {
            types.Add(definition.Id);

            if (definition.Id != definition.BaseTypeId)
            {
                // Only the first match is used; after the deduplication in BuildDefinitionModel
                // there is at most one per id.
                var baseType = entityDefinitions.Where(x => x.Id == definition.BaseTypeId).FirstOrDefault();
                if (baseType != null)
                {
                    GetBaseTypes(entityDefinitions, baseType, types);
                }
            }
            else if (definition.Id != RSEntityTypes.RSEventProxyItem && definition.Id != RSEntityTypes.RSViewModelProxyItem && !types.Contains(RSEntityTypes.RSDataProxyItem))
            {
                types.Add(RSEntityTypes.RSDataProxyItem);
            }
        }

        /// <summary>
        /// Builds a FieldDefinition from the given values, with IsRequired always false and
        /// Published always true. The caller adds the returned object to its own list.
        /// </summary>
        private FieldDefinition AddNewFieldDefinitionField(Guid entityTypeId, string caption, string destinationCaption, Guid dataType, Guid fieldID, Guid endpointId, bool isCaption, bool isReference, bool manyReference, bool manyReferenceEndPoint, Guid source, bool autogeneratefield = true, bool autogenerateDestinationfield = true, string category = "")
        {
            var newFieldDefinition =  new FieldDefinition
            {
                EntityTypeId = entityTypeId,
                Caption = caption,
                Category = category,
                DataTypeId = dataType,
                Id = fieldID,
                IsCaption = isCaption,
                IsReference = isReference,
                EndPointId = endpointId,
                IsRequired = false,
                ManyReference = manyReference,
                ManyReferenceEndPoint = manyReferenceEndPoint,
                DestinationCaption = destinationCaption,
                Published = true,
                Source = source,
                AutoGenerateField = autogeneratefield,
                AutoGenerateFieldEndPoint = autogenerateDestinationfield
            };

            return newFieldDefinition;
        }

        /// <summary>
        /// Flattens RSEntity objects into one mixed list. Each item contributes an EntityData
        /// record followed by one FieldData record per entry in its FieldData values, all marked
        /// PluginDefined and sourced from RSDefinitonManager. Both public Generate methods call
        /// this and then filter the result by record type.
        /// </summary>
        private List<BaseData> GenerateData(List<RSEntity> items)
        {
            List<BaseData> result = new List<BaseData>();

            foreach (var entity in items)
            {
                result.Add(new EntityData
                {
                    EntityTypeId = entity.EntityTypeId,
                    Id = entity.Id,
                    PluginDefined = true,
                    Source = RSEntityTypes.RSDefinitonManager
                });

                foreach (var field in entity.FieldData.Values)
                {
                    // A List<Guid> value is copied with ToList, so the new record holds its own
                    // list of ids and adding to or removing from one list does not show in the
                    // other. Any other value is assigned as is.
                    result.Add(new FieldData
                    {
                        DataValue = field.DataValue is List<Guid> ? ((List<Guid>)field.DataValue).ToList() : field.DataValue,
                        EntityId = entity.Id,
                        EntityTypeId = entity.EntityTypeId,
                        FieldDefinitionId = field.FieldDefinitionId,
                        Source = RSEntityTypes.RSDefinitonManager,
                        PluginDefined = true
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Converts RSEntity items of type RSEntityDefinition into EntityDefinition objects. Items
        /// of other types are filtered out, so the result can be shorter than the input.
        /// </summary>
        public List<EntityDefinition> GenerateEntityDefinitions(List<RSEntity> definitions)
        {
            var result = new List<EntityDefinition>();

            var data = GenerateData(definitions);

            // Both the entity records and their field records are filtered to RSEntityDefinition,
            // so values are only read from fields that belong to definition entities.
            result.AddRange(ConvertRSEntityToEntityDefinition(data.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList(), data.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).ToList()));

            return result;
        }

        /// <summary>
        /// Converts RSEntity items of type RSFieldDefinition into FieldDefinition objects. Items of
        /// other types are dropped, and so are items whose entity type or data type cannot be
        /// resolved.
        /// </summary>
        public List<FieldDefinition> GenerateFieldDefinitions(List<RSEntity> definitions)
        {
            var result = new List<FieldDefinition>();

            var data = GenerateData(definitions);

            result.AddRange(ConvertRSEntityToFieldDefinition(data.OfType<EntityData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList(), data.OfType<FieldData>().Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList()));

            return result;
        }

        /// <summary>
        /// Rebuilds each EntityDefinition from its field records, finding every value by
        /// FieldDefinitionId and taking the first match. A base type value must be a
        /// List&lt;Guid&gt;, and its first element is used. When that field is absent, null or an
        /// empty list, the entity becomes its own base, which GetBaseTypes treats as a root.
        /// Boolean values go through ToString and bool.Parse, so a bool true and the text True in
        /// any letter case both give true, and a missing value gives false. Any other text throws
        /// FormatException. A caption that is not a string makes the cast throw.
        /// </summary>
        private static List<EntityDefinition> ConvertRSEntityToEntityDefinition(List<EntityData> definitionEntities, List<FieldData> newFields)
        {
            var result = new List<EntityDefinition>();

            // AsParallel spreads the per-entity work across threads, and without AsOrdered the
            // output order need not follow the input order. Each entity's field records are found
            // by scanning the whole newFields list.
            var entities = definitionEntities
              .Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition)
              .AsParallel()
              .Select(e => new
              {
                  e,
                  fields = newFields.Where(x => x.EntityId == e.Id)
              })
              .Select(e => new
              {
                  e.e,
                  e.fields,
                  baseTypeId = e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_BaseTypeId).Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault()).FirstOrDefault() ?? Guid.Empty
              })
              .Select(e => new
              {
                  e.e,
                  e.fields,
                  e.baseTypeId,
                  published = e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Published).Select(x => x.DataValue).FirstOrDefault()
              })
              .Select(e => new
              {
                  e.e,
                  e.fields,
                  e.baseTypeId,
                  e.published,
                  readOnly = e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsReadOnly).Select(x => x.DataValue).FirstOrDefault()
              })
              .Select(e => new
              {
                  e.e,
                  e.fields,
                  e.baseTypeId,
                  e.published,
                  e.readOnly,
                  dimension = e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsDimension).Select(x => x.DataValue).FirstOrDefault()
              })
              .Select(e => new EntityDefinition
              {
                  Id = e.e.Id,
                  BaseTypeId = e.baseTypeId != Guid.Empty ? e.baseTypeId : e.e.Id,
                  Caption = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Caption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                  Published = (e.published == null) ? false : bool.Parse(e.published.ToString()),
                  IsReadOnly = (e.readOnly == null) ? false : bool.Parse(e.readOnly.ToString()),
                  IsDimension = e.dimension == null ? false : bool.Parse(e.dimension.ToString()),
                  Disabled = e.e.Disabled
              })
              .ToList();

            if (entities.Count > 0)
            {
                result.AddRange(entities);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds FieldDefinition objects the same way, but drops any whose EntityTypeId or
        /// DataTypeId resolves to Guid.Empty, that is, a value that is missing, null or an empty
        /// list. ExecutionType and Order default to 0 and are parsed with int.Parse and long.Parse,
        /// so out-of-range text throws OverflowException. EndPointId defaults to Guid.Empty, and
        /// the text form of its value must parse as a Guid.
        /// </summary>
        private static List<FieldDefinition> ConvertRSEntityToFieldDefinition(List<EntityData> definitionEntities, List<FieldData> newFields)
        {
            var result = new List<FieldDefinition>();

            // Runs in parallel like the entity conversion, so the order of the returned field
            // definitions is not guaranteed.
            var fields = definitionEntities
                .Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition)
                .AsParallel()
                .Select(e => new
                {
                    e,
                    fields = newFields.Where(x => x.EntityId == e.Id)
                })
                .Select(e => new
                {
                    e.e,
                    e.fields,
                    EntityTypeID = e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EntityTypeId).Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault()).FirstOrDefault() ?? Guid.Empty
                })
                .Select(e => new
                {
                    e.e,
                    e.fields,
                    e.EntityTypeID,
                    DataTypeID = e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DataTypeId).Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault()).FirstOrDefault() ?? Guid.Empty
                })
                .Where(e => e.EntityTypeID != Guid.Empty && e.DataTypeID != Guid.Empty)
                .Select(e => new FieldDefinition
                {
                    Id = e.e.Id,
                    EntityTypeId = e.EntityTypeID,
                    Caption = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Caption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Category = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Category).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    DataTypeId = e.DataTypeID,
                    DestinationCaption = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DestinationCaption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Published = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Published).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsReference = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReference).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    ManyReference = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReference).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsCaption = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCaption).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsRequired = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsRequired).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsUnique = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsUnique).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsAction = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsAction).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsWorkFlow = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsWorkFlow).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsCalculatedField = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCalculatedField).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    AutoGenerateField = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateField).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    CalculationQuery = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_CalculationQuery).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    ManyReferenceEndPoint = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    IsReadOnly = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReadOnly).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    GuiEditor = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_GuiEditor).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    DefaultValue = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DefaultValue).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    Description = (string)e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Description).Select(x => x.DataValue).FirstOrDefault() ?? "",
                    ExecutionType = int.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_ExecutionType).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "0"),
                    AutoGenerateFieldEndPoint = bool.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "False"),
                    Order = long.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Order).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? "0"),
                    EndPointId = Guid.Parse(e.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EndpointId).Select(x => x.DataValue).FirstOrDefault()?.ToString() ?? Guid.Empty.ToString()),
                    Disabled = e.e.Disabled
                }).ToList();

            if (fields.Count > 0)
            {
                result.AddRange(fields);
            }

            return result;
        }
    }
}
