/*
 * Turns the schema metadata returned by GetAllDefinitions (entity definitions and field
 * definitions) into one flat list of BaseData records, shaped like ordinary repository data. Each
 * definition becomes one EntityData plus one FieldData per property. EntityId is the definition's
 * own Id, and EntityTypeId is a meta type id (RSEntityDefinition or RSFieldDefinition), so
 * definitions can be read through the same entity/field model as other data. Flags and other
 * scalar values pass through _serializer.SerializeObject, and references are stored as List<Guid>.
 * Records from AddDataType for a fixed list of built-in data types are appended at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Windows.Forms;
using Library.Data;
using Library.Data.Definition;
using Library.DataProxy;
using Microsoft.Practices.Unity;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        #region Fülle Funktionen
        /// <summary>
        /// The output order is fixed: for each entity definition, its FieldData records and then
        /// its EntityData; the same pattern for each field definition; then the AddDataType results
        /// in the order of the calls below.
        /// </summary>
        private List<BaseData> GetDefinitionData()
        {
            List<EntityDefinition> entityDefinitions;
            List<FieldDefinition> fieldDefinitions;
            // Both lists are filled through out parameters, and the loops and LINQ queries below
            // read them many times. A null list would throw at the first foreach or Where.
            GetAllDefinitions(out entityDefinitions, out fieldDefinitions);
            var data = new List<BaseData>() { };
            foreach (var Entity in entityDefinitions)
            {
                // The EntityData is created first so its Id and EntityTypeId can be copied into
                // every FieldData. It is added to data only after its fields, at the end of the
                // loop body.
                var e = new EntityData();
                e.EntityTypeId = RSEntityTypes.RSEntityDefinition;
                e.Id = Entity.Id;
                // Caption is stored as it is, without the serializer. Only the boolean flags below
                // are serialized.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_Caption, DataValue = Entity.Caption, EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                // DataValue holds the serializer's output for the flag, not the bool itself.
                // Readers must deserialize it with the same serializer before comparing.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_IsReadOnly, DataValue = _serializer.SerializeObject(Entity.IsReadOnly), EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_Published, DataValue = _serializer.SerializeObject(Entity.Published), EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_IsDimension, DataValue = _serializer.SerializeObject(Entity.IsDimension), EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                // A single reference is wrapped in a one-element List<Guid>, the same shape the
                // reference lists below use.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_BaseTypeId, DataValue = new List<Guid>() { Entity.BaseTypeId }, EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                // Child types are derived backwards by scanning every entity definition for one
                // whose BaseTypeId equals this Id. For example, if B and C both have BaseTypeId ==
                // A.Id, then A gets [B.Id, C.Id] in list order. The scan runs once per entity, so
                // cost grows with the square of the entity count.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_ChildTypes, DataValue = entityDefinitions.Where(x => x.BaseTypeId == Entity.Id).Select(x => x.Id).ToList(), EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                // Lists the field definitions whose DataTypeId is this entity, meaning fields that
                // use this entity as their value type. It is the reverse of the
                // RSFieldDefinition_DataTypeId record written in the second loop.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_DataTypeChilds, DataValue = fieldDefinitions.Where(x => x.DataTypeId == Entity.Id).Select(x => x.Id).ToList(), EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                // Lists the field definitions whose EntityTypeId is this entity, meaning fields
                // owned by it. When nothing matches, the value is an empty list, not null.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSEntityDefinition_FieldDefinitions, DataValue = fieldDefinitions.Where(x => x.EntityTypeId == Entity.Id).Select(x => x.Id).ToList(), EntityId = e.Id, EntityTypeId = e.EntityTypeId, Source = Entity.Source });
                data.Add(e);
            }

            // The loop variable is named Entity but holds a FieldDefinition. Each field definition
            // becomes a record of meta type RSFieldDefinition.
            foreach (var Entity in fieldDefinitions)
            {
                var e = new EntityData();
                e.EntityTypeId = RSEntityTypes.RSFieldDefinition;
                e.Id = Entity.Id;
                // Caption, Category, DestinationCaption, DefaultValue, GuiEditor and
                // CalculationQuery (the next six records) go into DataValue as they are, without
                // the serializer.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_Caption, DataValue = Entity.Caption, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_Category, DataValue = Entity.Category, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_DestinationCaption, DataValue = Entity.DestinationCaption, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_DefaultValue, DataValue = Entity.DefaultValue, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_GuiEditor, DataValue = Entity.GuiEditor, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_CalculationQuery, DataValue = Entity.CalculationQuery, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                // From here the boolean flags pass through _serializer.SerializeObject, the same
                // way as in the entity loop.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_AutoGenerateField, DataValue = _serializer.SerializeObject(Entity.AutoGenerateField), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsCalculatedField, DataValue = _serializer.SerializeObject(Entity.IsCalculatedField), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsAction, DataValue = _serializer.SerializeObject(Entity.IsAction), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsWorkFlow, DataValue = _serializer.SerializeObject(Entity.IsWorkFlow), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsCaption, DataValue = _serializer.SerializeObject(Entity.IsCaption), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                // Property and field-id names do not always match. ManyReference maps to
                // RSFieldDefinition_IsManyReference, ManyReferenceEndPoint to
                // RSFieldDefinition_IsManyReferenceEndPoint, and EndPointId to
                // RSFieldDefinition_EndpointId. A rename must be made on both sides.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsManyReference, DataValue = _serializer.SerializeObject(Entity.ManyReference), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint, DataValue = _serializer.SerializeObject(Entity.ManyReferenceEndPoint), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsReadOnly, DataValue = _serializer.SerializeObject(Entity.IsReadOnly), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsReference, DataValue = _serializer.SerializeObject(Entity.IsReference), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsRequired, DataValue = _serializer.SerializeObject(Entity.IsRequired), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsUnique, DataValue = _serializer.SerializeObject(Entity.IsUnique), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_Published, DataValue = _serializer.SerializeObject(Entity.Published), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_Description, DataValue = Entity.Description, EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                // ExecutionType is serialized like the flags rather than stored raw.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_ExecutionType, DataValue = _serializer.SerializeObject(Entity.ExecutionType), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                // This record has the same shape as the others; only the layout differs.
                data.Add(new FieldData
                {
                    FieldDefinitionId = RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint,
                    DataValue = _serializer.SerializeObject(Entity.AutoGenerateFieldEndPoint),
                    EntityId = e.Id,
                    EntityTypeId = e.EntityTypeId,
                    Source = Entity.Source
                });
               
             
                // Order is stored in serialized form, so sorting by it needs deserialization
                // first.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_Order, DataValue = _serializer.SerializeObject(Entity.Order), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                // EndPointId goes through the serializer. EntityTypeId and DataTypeId below are
                // instead wrapped in List<Guid>, so readers must handle the two forms differently.
                data.Add(new FieldData()
                { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_EndpointId, DataValue = _serializer.SerializeObject(Entity.EndPointId), EntityId = e.Id, Source = Entity.Source, EntityTypeId = e.EntityTypeId });
                // Entity.EntityTypeId here is the owning entity definition, stored as a reference
                // list. It is not e.EntityTypeId, which is the meta type RSFieldDefinition. This
                // record is the reverse of the RSEntityDefinition_FieldDefinitions list from the
                // first loop.
                data.Add(new FieldData()
                {
                    FieldDefinitionId = RSEntityTypes.RSFieldDefinition_EntityTypeId,
                    DataValue = new List<Guid>() { Entity.EntityTypeId },
                    EntityId = e.Id,
                    Source = Entity.Source,
                    EntityTypeId = e.EntityTypeId
                });
                // This reference is the reverse of the RSEntityDefinition_DataTypeChilds list from
                // the first loop.
                data.Add(new FieldData()
                {
                    FieldDefinitionId = RSEntityTypes.RSFieldDefinition_DataTypeId,
                    DataValue = new List<Guid>() { Entity.DataTypeId },
                    EntityId = e.Id,
                    Source = Entity.Source,
                    EntityTypeId = e.EntityTypeId
                });
                // As in the entity loop, the EntityData follows its field records.
                data.Add(e);
            }

            // Built-in data types are added only after every definition record. Each AddDataType
            // call gets the type id, a name string and both definition lists, and its result is
            // appended in call order.
            data.AddRange(AddDataType(RSEntityTypes.RSString, "String", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSBool, "Bool", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSDouble, "Double", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSLong, "Long", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSInt, "Int", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSDateTime, "DateTime", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSObject, "Object", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSExpression, "Expression", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSDynamic, "Dynamic", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSHTMLString, "HTMLString", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSXAMLString, "XAMLString", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSPathString, "PathString", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSHtmlLink, "HtmlLink", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSColor, "Color", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSGuid, "Guid", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSAddress, "Address", entityDefinitions, fieldDefinitions));
            
            // These calls are split over two lines but follow the same pattern as the calls above.
            data.AddRange(AddDataType(RSEntityTypes.RSWorkflowXmlString, "WorkflowXmlString", entityDefinitions,
                fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSDimensionInterval, "DimensionInterval", entityDefinitions,
                fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSInterval, "Interval", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSOEEDataItem, "OEEDataItem", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSStopItemCollection, "StopItemCollection", entityDefinitions,
                fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSPythonString, "PythonString", entityDefinitions,
                fieldDefinitions));

            #region REPLICATION
            // The name strings of these three proxy item types keep the RS prefix, unlike the
            // other name strings in this list.
            data.AddRange(AddDataType(RSEntityTypes.RSDataProxyItem, "RSDataProxyItem", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSViewModelProxyItem, "RSViewModelProxyItem", entityDefinitions, fieldDefinitions));
            data.AddRange(AddDataType(RSEntityTypes.RSEventProxyItem, "RSEventProxyItem", entityDefinitions, fieldDefinitions));
            #endregion

            // The last three data types come after the replication group, so their records are at
            // the end of the returned list.
            data.AddRange(AddDataType(RSEntityTypes.RSObservableCollection, "ObservableCollection", entityDefinitions,
                fieldDefinitions));

            data.AddRange(AddDataType(RSEntityTypes.RSVoid, "Void", entityDefinitions,
               fieldDefinitions));

            data.AddRange(AddDataType(RSEntityTypes.RSLocalizedString, "LocalizedString", entityDefinitions,
               fieldDefinitions));

            // The method assigns no fields. Each call rebuilds a new list from a fresh
            // GetAllDefinitions call.
            return data;
        }
        #endregion
    }
}
