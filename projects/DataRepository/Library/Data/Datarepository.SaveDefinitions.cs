/*
 * Turns batches of definition records (entity rows plus their field values) into definition
 * objects and saves them through one data manager chosen by component id. SaveDefinitions splits
 * the incoming fields: fields whose owning entity arrives in the same batch are built into new
 * definitions, and the rest patch definitions already held by the data managers. All results go to
 * the default manager's SaveDefinitionItems in one call, and the change guids of every input
 * record are returned. The Fill helpers copy definitions onto RSMetaEntity and RSMetaField
 * objects, including the mirrored endpoint side of a reference field. Shared state is limited to
 * _dataManagers and _log.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data.Definition;
using DataRepositoryShared;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// Returns the ChangeGuid of every input entity and field once the save call returns, or an
        /// empty list when there is no input or no default manager.
        /// </summary>
        private List<Guid> SaveDefinitions(List<EntityData> definitionEntities, List<FieldData> definitionFields,
            Guid defaultManagerGuid)
        {
           
            // A field counts as new when its EntityId matches an entity in this batch. Example:
            // entity A arrives with fields f1 and f2, and f3 belongs to entity B, which is not in
            // the batch; newFields is f1 and f2, and f3 becomes an existing-field update.
            var newFields = definitionFields.Where(x => definitionEntities.Any(y => y.Id == x.EntityId)).ToList();
            // Except has set semantics, so repeated equal elements among the remaining fields
            // appear only once here.
            var existingFields = definitionFields.Except(newFields).ToList();
            var changeGuidToSave = new List<Guid>();
            // With both lists empty, no manager is looked up and no save happens.
            if (definitionFields.Count + definitionEntities.Count > 0)
            {
                // Only this manager receives the save, while every manager is read for existing
                // definitions further down.
                var defaultManger = _dataManagers.Where(x => x.ComponentId == defaultManagerGuid)
                    .FirstOrDefault();
                if (defaultManger != null)
                {
                    // Collects new and patched definitions so they can be handed to the manager in
                    // a single SaveDefinitionItems call.
                    List<BaseDefinition> definitionsToSave = new List<BaseDefinition>();
                    // Field definitions are appended before entity definitions, so they come first
                    // in the list passed to the manager.
                    ConvertRSEntityToFieldDefinition(definitionEntities, newFields, definitionsToSave);
                    ConvertRSEntityToEntityDefinition(definitionEntities, newFields, definitionsToSave);

                   
                    // Gathered from every data manager, not just the default one, so a field
                    // update can target a definition that any manager holds.
                    var existingDefinitions = _dataManagers.SelectMany(x => x.GetDefinitions()).ToList();
                    // Grouping by EntityId means each existing definition is looked up once and
                    // receives all of its field changes before being queued.
                    foreach (var fieldGroup in existingFields.GroupBy(f => f.EntityId)
                        .Select(g => g)
                        .ToList())
                    {
                        // The EntityTypeId of the group's first field decides whether the group
                        // edits an entity definition or a field definition; groups of any other
                        // type are skipped.
                        var entityId = fieldGroup.FirstOrDefault().EntityTypeId;
                        if (entityId == RSEntityTypes.RSEntityDefinition)
                        {
                            // The definition is found by the id of the entity the fields belong
                            // to, and the cast expects that stored definition to be an
                            // EntityDefinition.
                            var def = (EntityDefinition)existingDefinitions.Where(x => x.Id == fieldGroup.FirstOrDefault().EntityId)
                                .FirstOrDefault();
                            foreach (var field in fieldGroup)
                            {
                                // Each field's FieldDefinitionId selects one property. If a group
                                // holds two fields with the same id, the later one wins. Reference
                                // values arrive as a List<Guid> and only the first element is
                                // kept; an empty list gives Guid.Empty.
                                if (field.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_BaseTypeId)
                                {
                                    def.BaseTypeId = ((List<Guid>)field.DataValue).FirstOrDefault();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Caption)
                                {
                                    def.Caption = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsDimension)
                                {
                                    // bool.Parse accepts "True" or "false" in any letter case,
                                    // with surrounding whitespace, and throws FormatException for
                                    // anything else, such as "1".
                                    def.IsDimension = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsReadOnly)
                                {
                                    def.IsReadOnly = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Published)
                                {
                                    def.Published = bool.Parse(field.DataValue.ToString());
                                }
                            }
                            // Added only after every field in the group has been applied.
                            definitionsToSave.Add(def);
                        }

                        if (entityId == RSEntityTypes.RSFieldDefinition)
                        {
                            // Same lookup as for entity definitions, but the stored definition
                            // must be a FieldDefinition for the cast to succeed.
                            var def = (FieldDefinition)existingDefinitions.Where(x => x.Id == fieldGroup.FirstOrDefault().EntityId)
                                .FirstOrDefault();
                            foreach (var field in fieldGroup)
                            {
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateField)
                                {
                                    def.AutoGenerateField = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_CalculationQuery)
                                {
                                    def.CalculationQuery = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Caption)
                                {
                                    def.Caption = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Category)
                                {
                                    def.Category = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DataTypeId)
                                {
                                    // The data type is stored as a reference list, so only its
                                    // first guid becomes DataTypeId.
                                    def.DataTypeId = ((List<Guid>)field.DataValue).FirstOrDefault();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DefaultValue)
                                {
                                    def.DefaultValue = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Description)
                                {
                                    def.Description = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DestinationCaption)
                                {
                                    def.DestinationCaption = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EntityTypeId)
                                {
                                    def.EntityTypeId = ((List<Guid>)field.DataValue).FirstOrDefault();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_ExecutionType)
                                {
                                    // ExecutionType is read with int.Parse from the value's string
                                    // form, so a non-numeric value throws FormatException.
                                    def.ExecutionType = int.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_GuiEditor)
                                {
                                    def.GuiEditor = field.DataValue.ToString();
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCalculatedField)
                                {
                                    def.IsCalculatedField = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCaption)
                                {
                                    def.IsCaption = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReference)
                                {
                                    // The field value is stored under ManyReference on the
                                    // definition, while the endpoint flag goes to
                                    // ManyReferenceEndPoint below; FillEndPointReference later
                                    // uses that endpoint flag for the mirrored side.
                                    def.ManyReference = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint)
                                {
                                    def.ManyReferenceEndPoint = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReadOnly)
                                {
                                    def.IsReadOnly = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReference)
                                {
                                    def.IsReference = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsRequired)
                                {
                                    def.IsRequired = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsUnique)
                                {
                                    def.IsUnique = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Published)
                                {
                                    def.Published = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsAction)
                                {
                                    def.IsAction = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsWorkFlow)
                                {
                                    def.IsWorkFlow = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint)
                                {
                                    def.AutoGenerateFieldEndPoint = bool.Parse(field.DataValue.ToString());
                                }
                                if (field.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Order)
                                {
                                    // Order is a long, so values beyond the int range still parse.
                                    def.Order = long.Parse(field.DataValue.ToString());
                                }
                            }
                            definitionsToSave.Add(def);
                        }
                    }

 
                    // Change guids are collected for all inputs, including existing-field updates,
                    // before the save runs. If SaveDefinitionItems throws, the list is never
                    // returned.
                    changeGuidToSave.AddRange(definitionEntities.Select(x => x.ChangeGuid));
                    changeGuidToSave.AddRange(definitionFields.Select(x => x.ChangeGuid));
                    defaultManger.SaveDefinitionItems(definitionsToSave);
                }
                else
                {
                    // With no matching manager, nothing is saved and the caller gets an empty
                    // list.
                    _log.Error("Error: No default datamanager found", nameof(SaveDefinitions));
                }
            }

            return changeGuidToSave;
        }

        /// <summary>
        /// Overwrites the entity-level properties of the supplied object and returns that same
        /// object. There is no null check, so the caller must pass an instance. Columns is replaced
        /// with an empty dictionary, so any previous columns are dropped and must be refilled by
        /// the caller.
        /// </summary>
        private static RSMetaEntity FillRSMetaEntity(EntityDefinition entity, RSMetaEntity existingDefinition)
        {
            existingDefinition.ID = entity.Id;
            existingDefinition.BaseTypeID = entity.BaseTypeId;
            existingDefinition.Caption = entity.Caption;
            existingDefinition.Disabled = entity.Disabled;
            existingDefinition.IsDimension = entity.IsDimension;
            existingDefinition.IsReadOnly = entity.IsReadOnly;
            existingDefinition.Published = entity.Published;
            existingDefinition.Source = entity.Source;
            existingDefinition.Columns = new Dictionary<Guid, RSMetaField>();
            return existingDefinition;
        }
        /// <summary>
        /// Creates a new RSMetaField when none is passed; otherwise it overwrites the given one in
        /// place. Some names differ between the two types: DataTypeId maps to DataType, EndPointId
        /// to ReferenceEndpointID, IsCalculatedField to IsCalculated, IsRequired to Required, and
        /// IsUnique to Unique. DestinationCaption and ManyReferenceEndPoint are not copied here.
        /// </summary>
        private static RSMetaField FillRSMetaFieldDefinition(FieldDefinition field, RSMetaField existingDefinition)
        {
            if (existingDefinition == null)
            {
                existingDefinition = new RSMetaField();
            }
            existingDefinition.ID = field.Id;
            existingDefinition.AutoGenerateField = field.AutoGenerateField;
            existingDefinition.AutoGenerateFieldEndPoint = field.AutoGenerateFieldEndPoint;
            existingDefinition.CalculationQuery = field.CalculationQuery;
            existingDefinition.Caption = field.Caption;
            existingDefinition.Category = field.Category;
            existingDefinition.CreateDate = field.CreateDate;
            existingDefinition.DataType = field.DataTypeId;
            existingDefinition.DefaultValue = field.DefaultValue;
            existingDefinition.Description = field.Description;
            existingDefinition.Disabled = field.Disabled;
            // For a reference field, this links the field to its endpoint record, whose own ID is
            // EndPointId, as set in FillEndPointReference.
            existingDefinition.ReferenceEndpointID = field.EndPointId;
            existingDefinition.ExecutionType = field.ExecutionType;
            existingDefinition.GuiEditor = field.GuiEditor;
            existingDefinition.IsAction = field.IsAction;
            existingDefinition.IsCalculated = field.IsCalculatedField;
            existingDefinition.IsCaption = field.IsCaption;
            existingDefinition.IsReadOnly = field.IsReadOnly;
            existingDefinition.IsReference = field.IsReference;
            existingDefinition.Required = field.IsRequired;
            existingDefinition.Unique = field.IsUnique;
            existingDefinition.IsWorkFlow = field.IsWorkFlow;
            existingDefinition.LastUpdate = field.LastUpdate;
            existingDefinition.ManyReference = field.ManyReference;
            existingDefinition.Order = field.Order;
            existingDefinition.Published = field.Published;
            existingDefinition.Source = field.Source;

            return existingDefinition;
        }
        /// <summary>
        /// Builds the endpoint side of a reference field by mirroring the field. Example: a field
        /// with Id F and EndPointId E gives a record with ID E and ReferenceEndpointID F, so each
        /// points to the other.
        /// </summary>
        private static RSMetaField FillEndPointReference(FieldDefinition field, RSMetaField referenceDefinition)
        {
            if (referenceDefinition == null)
            {
                referenceDefinition = new RSMetaField();
            }
            referenceDefinition.ID = field.EndPointId;
            referenceDefinition.AutoGenerateField = field.AutoGenerateField;
            referenceDefinition.AutoGenerateFieldEndPoint = field.AutoGenerateFieldEndPoint;
            referenceDefinition.CalculationQuery = field.CalculationQuery;
            // The endpoint shows the destination caption rather than the field's own caption.
            referenceDefinition.Caption = field.DestinationCaption;
            referenceDefinition.Category = field.Category;
            referenceDefinition.CreateDate = field.CreateDate;
            // The endpoint's data type is the field's EntityTypeId, the entity type that owns the
            // original field.
            referenceDefinition.DataType = field.EntityTypeId;
            referenceDefinition.DefaultValue = field.DefaultValue;
            referenceDefinition.Description = field.Description;
            referenceDefinition.Disabled = field.Disabled;
            referenceDefinition.ReferenceEndpointID = field.Id;
            referenceDefinition.ExecutionType = field.ExecutionType;
            referenceDefinition.GuiEditor = field.GuiEditor;
            referenceDefinition.IsAction = field.IsAction;
            referenceDefinition.IsCalculated = field.IsCalculatedField;
            referenceDefinition.IsCaption = field.IsCaption;
            referenceDefinition.IsReadOnly = field.IsReadOnly;
            referenceDefinition.IsReference = field.IsReference;
            referenceDefinition.Required = field.IsRequired;
            referenceDefinition.Unique = field.IsUnique;
            referenceDefinition.IsWorkFlow = field.IsWorkFlow;
            referenceDefinition.LastUpdate = field.LastUpdate;
            // ManyReference on the endpoint takes the field's ManyReferenceEndPoint flag, not its
            // ManyReference flag.
            referenceDefinition.ManyReference = field.ManyReferenceEndPoint;
            referenceDefinition.Order = field.Order;
            referenceDefinition.Published = field.Published;
            referenceDefinition.Source = field.Source;

            return referenceDefinition;
        }
        /// <summary>
        /// Builds an EntityDefinition for each input entity of type RSEntityDefinition from that
        /// entity's new fields; entities of other types are ignored here.
        /// </summary>
        private static void ConvertRSEntityToEntityDefinition(List<EntityData> definitionEntities, List<FieldData> newFields, List<BaseDefinition> definitionsToSave)
        {
            
            // Each Select wraps the previous stage's anonymous object as c, so c.c.c.c.c.e in the
            // final stage reaches back to the original entity. Missing values fall back to
            // defaults. BaseTypeId becomes the entity's own Id when there is no base-type field or
            // its value is empty or Guid.Empty; for example, entity X with no base type gets
            // BaseTypeId X. Caption becomes "" when absent. Published, IsReadOnly and IsDimension
            // become false when absent and are otherwise parsed with bool.Parse. The Caption cast
            // throws InvalidCastException if DataValue is not a string.
            var entityDefinition = definitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition).Select(
                e => new
                {
                    e,
                    fields = newFields.Where(x => x.EntityId == e.Id)
                }).Select(c => new
                {
                    c,
                    baseTypeId = c.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_BaseTypeId).Select(x => ((List<Guid>)x.DataValue)?.FirstOrDefault()).FirstOrDefault() ?? Guid.Empty
                }).Select(c => new
                {
                    c,
                    published =
                    c.c.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Published).Select(x => x.DataValue)
                    .FirstOrDefault()
                }).Select(c=> new {
                        c,
                        readOnly = c.c.c.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsReadOnly)
                        .Select(x => x.DataValue).FirstOrDefault()
                }).Select(c => new {
                    c,
                    dimension = c.c.c.c.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_IsDimension)
                        .Select(x => x.DataValue)
                        .FirstOrDefault()
                }).Select(c => new EntityDefinition
                {
                    Id = c.c.c.c.c.e.Id,
                    
                    
                    BaseTypeId = c.c.c.c.baseTypeId!= Guid.Empty ? c.c.c.c.baseTypeId:c.c.c.c.c.e.Id ,
                    Caption = (string)c.c.c.c.c.fields.Where(x => x.FieldDefinitionId == RSEntityTypes.RSEntityDefinition_Caption)
                        .Select(x => x.DataValue)
                        .FirstOrDefault() ?? "",
                    Published = c.c.c.published != null?bool.Parse(c.c.c.published.ToString()):false,
                    IsReadOnly = c.c.readOnly != null?bool.Parse(c.c.readOnly.ToString()):false,
                    IsDimension = c.dimension != null ? bool.Parse(c.dimension.ToString()) : false,
                    Disabled = c.c.c.c.c.e.Disabled
                    
                }).ToList();
            // Only a non-empty result is appended, which leaves the shared list unchanged when the
            // batch holds no entity definitions.
            if (entityDefinition.Count>0)
            {
                definitionsToSave.AddRange(entityDefinition);
            }
        }
    }
}
