/*
 * Builds the replication snapshot of entity and field metadata. Entity and field definitions are
 * fetched for a cutoff date, and base-type links are fetched as well. The entities are grouped by
 * Id, and each group is reduced to one preferred definition. Each entity is given its own fields
 * plus any reference fields reached through a base type. The results are returned as RSMetaEntity
 * objects, with columns keyed by field Id.
 */
using Library.DataProxy;
using Library.Data.Definition;
using DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// Holds an optional instance ID together with a source and a destination entity definition
        /// reference.
        /// </summary>
        private class ReferencePair
        {
            public Guid? InstanceID;
            public Guid EntityDefinitionReference;
            public Guid DestinationEntityDefinitionReference;

            /// <summary>
            /// Assigns the three arguments directly, and the instance ID may be null.
            /// </summary>
            public ReferencePair(Guid? instanceID, Guid entityDefinitionReference, Guid destinationEntityDefinitionReference)
            {
                InstanceID = instanceID;
                EntityDefinitionReference = entityDefinitionReference;
                DestinationEntityDefinitionReference = destinationEntityDefinitionReference;
            }
        }

        /// <summary>
        /// Passing null for lastUpdate fetches definitions using
        /// CommonClientFunctions.sortableNullDate() as the cutoff.
        /// </summary>
        public List<RSMetaEntity> ReadDataForReplication(DateTime? lastUpdate)
        {
            // Routing the date through SqlDateTime rounds it to SQL Server datetime precision
            // before it is cast back. The SqlDateTime constructor throws when the date falls
            // outside that type's range.
            List<EntityDefinition> entityDefinitions = ModuleClientFramework.databaseProxy.getEntities((DateTime)new System.Data.SqlTypes.SqlDateTime(lastUpdate ?? CommonClientFunctions.sortableNullDate()));
            // Fields use the same cutoff as entities, so an entity's Columns can only contain
            // fields from this list.
            List<FieldDefinition> fieldDefinitions = ModuleClientFramework.databaseProxy.getFields((DateTime)new System.Data.SqlTypes.SqlDateTime(lastUpdate ?? CommonClientFunctions.sortableNullDate()));
            // In the query below, a key is compared with a field's ReferenceEndpointReference, and
            // its list is searched for an entity Id.
            Dictionary<Guid, List<Guid>> baseTypeCollection = ModuleClientFramework.databaseProxy.getBaseTypes();

            // Several definitions can share an Id. The one with PluginDefined false wins,
            // otherwise the first is used. For example, if entity E has a plugin definition and a
            // non-plugin one, the non-plugin one is used. A field qualifies if it belongs to the
            // entity and its DataTypeId is above zero. A reference field also qualifies, with no
            // DataTypeId check, when a base type keyed by its ReferenceEndpointReference lists
            // this entity. Such fields also get DestinationReference true.
            List<RSMetaEntity> metaEntities = (from groupedEntity in entityDefinitions.GroupBy(x => x.Id)
                                               let currentEntity = groupedEntity.Where(x => !x.PluginDefined).FirstOrDefault() ?? groupedEntity.FirstOrDefault()
                                               let Columns = (from groupedField in fieldDefinitions.Where(field => (field.EntityDefinitionReference == currentEntity.Id && (int)field.DataTypeId > 0)
                                                                                                                   || (field.IsReference && baseTypeCollection.Any(baseType => baseType.Key == field.ReferenceEndpointReference && baseType.Value.Contains(currentEntity.Id))))
                                                                                                 .GroupBy(field => field.Id)
                                                              let CurrentField = groupedField.Where(x => !x.PluginDefined).FirstOrDefault() ?? groupedField.FirstOrDefault()
                                                              let DestinationReference = CurrentField.EntityDefinitionReference != currentEntity.Id
                                                              select new RSMetaField
                                                              {
                                                                  // If the field came in through a base-type reference
                                                                  // (DestinationReference), ManyReference is read from
                                                                  // ManyReferenceEndPoint instead of ManyReference.
                                                                  // PluginDependencies is merged from every definition
                                                                  // in the field's group, and duplicates are kept.
                                                                  ID = CurrentField.Id,
                                                                  Caption = CurrentField.Caption,
                                                                  DataType = CurrentField.DataTypeId,
                                                                  CalculationQuery = CurrentField.CalculationQuery,
                                                                  CreateDate = CurrentField.CreateDate,
                                                                  IsCalculated = CurrentField.IsCalculatedField,
                                                                  IsCaption = CurrentField.IsCaption,
                                                                  IsReference = CurrentField.IsReference,
                                                                  Required = CurrentField.IsRequired,
                                                                  Unique = CurrentField.IsUnique,
                                                                  LastUpdate = CurrentField.LastUpdate,
                                                                  ManyReference = DestinationReference ? CurrentField.ManyReferenceEndPoint : CurrentField.ManyReference,
                                                                  Published = CurrentField.Published,
                                                                  Source = CurrentField.Source,
                                                                  AutoGenerateField = CurrentField.AutoGenerateField,
                                                                  Category = CurrentField.Category,
                                                                  GuiEditor = CurrentField.GuiEditor,
                                                                  DefaultValue = CurrentField.DefaultValue,
                                                                  IsReadOnly = CurrentField.IsReadOnly,
                                                                  Description = CurrentField.Description,
                                                                  ExecutionType = CurrentField.ExecutionType,
                                                                  IsAction = CurrentField.IsAction,
                                                                  IsWorkFlow = CurrentField.IsWorkFlow,
                                                                  AutoGenerateFieldEndPoint = CurrentField.AutoGenerateFieldEndPoint,
                                                                  Order = CurrentField.Order,
                                                                  PluginDependencies = groupedField.SelectMany(x => x.PluginDependencies).ToList()
                                                              }).ToList()
                                               select new RSMetaEntity
                                               {
                                                   // Unlike fields, the entity's PluginDependencies
                                                   // comes only from the chosen definition. Columns was
                                                   // grouped by field Id, so ToDictionary sees no
                                                   // duplicate keys.
                                                   ID = currentEntity.Id,
                                                   Arrangement = currentEntity.Arrangement,
                                                   BaseTypeID = currentEntity.BaseTypeId,
                                                   Caption = currentEntity.Caption,
                                                   CreateDate = currentEntity.CreateDate,
                                                   Disabled = currentEntity.Disabled,
                                                   IsCaption = currentEntity.IsCaption,
                                                   LastUpdate = currentEntity.LastUpdate,
                                                   Published = currentEntity.Published,
                                                   Source = currentEntity.Source,
                                                   SourceReference = currentEntity.SourceReference,
                                                   SurrogateColumn = currentEntity.SurrogateColumn,
                                                   ValidationQuery = currentEntity.ValidationQuery,
                                                   PluginDependencies = currentEntity.PluginDependencies,
                                                   Columns = Columns.ToDictionary(c => c.ID)
                                               }).ToList();
            // The list holds one entry per distinct entity Id in the fetched definitions. It is
            // empty if no entities were returned.
            return metaEntities;
        }
    }
}
