/*
 * Loads all stored entities of an entity type and of every type derived from it, and turns raw
 * definition records into typed field definitions. LoadEntityType expands the requested type into
 * its descendant types. GetEntityTypeData then asks each data manager for the columns those types
 * define, appends matching items from a cache of system, user and definition data, and hands the
 * combined parts to ExtractData. The cache in _firstLoadData is shared by all calls and is filled
 * by InitializeFirstLoadData only while it is null. GenerateOverwrittenFieldData separately turns
 * each overwritten field value into a meta entity recording which type and field were overwritten
 * and with what value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.Data.Definition;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// Builds one FieldDefinition for each field-definition entity whose EntityTypeId and
        /// DataTypeId values are both set, and appends the results to definitionsToSave. Each
        /// entity is paired with the fields in newFields that carry its Id. Missing strings become
        /// "", missing flags "False" and missing numbers "0".
        /// </summary>
        private static void ConvertRSEntityToFieldDefinition(List<EntityData> definitionEntities, List<FieldData> newFields, List<BaseDefinition> definitionsToSave)
        {
            // The two reference values are read as List<Guid> and their first element is taken. A
            // missing field or an empty list yields Guid.Empty, so that entity is dropped by the
            // Where below: an entity with a DataTypeId list but no EntityTypeId field produces no
            // definition. A DataValue of another type makes the cast throw. Flags go through
            // ToString and bool.Parse, so only text bool.Parse accepts, such as "True" or "false",
            // is valid. Any other text throws, and then nothing from this call is added, since
            // ToList runs before AddRange.
            var tempDef = definitionEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSFieldDefinition)
                                .Select((EntityData e) => new { e, field = newFields.Where(x => x.EntityId == e.Id) })
                                .Select(c => new { dr = c, EntityTypeID = ((List<Guid>)c.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_EntityTypeId).Select(x => x.DataValue).FirstOrDefault() ?? new List<Guid>()).FirstOrDefault() })
                                .Select(c => new { dr = c, DataTypeID = ((List<Guid>)c.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DataTypeId).Select(x => x.DataValue).FirstOrDefault() ?? new List<Guid>()).FirstOrDefault() })
                                .Where(c => c.dr.EntityTypeID != Guid.Empty && c.DataTypeID != Guid.Empty)
                                .Select(c => new FieldDefinition
                                {
                                    Id = c.dr.dr.e.Id,
                                    EntityTypeId = c.dr.EntityTypeID,
                                    DataTypeId = c.DataTypeID,
                                    Caption = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Caption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    Category = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Category).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    DestinationCaption = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DestinationCaption).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    Published = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Published).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsReference = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReference).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    ManyReference = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReference).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsCaption = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCaption).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsRequired = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsRequired).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsUnique = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsUnique).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsAction = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsAction).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsWorkFlow = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsWorkFlow).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsCalculatedField = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsCalculatedField).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    AutoGenerateField = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateField).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    CalculationQuery = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_CalculationQuery).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    ManyReferenceEndPoint = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    IsReadOnly = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_IsReadOnly).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    GuiEditor = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_GuiEditor).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    DefaultValue = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_DefaultValue).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    Description = (string)c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Description).Select(x => x.DataValue).FirstOrDefault() ?? "",
                                    ExecutionType = int.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_ExecutionType).Select(x => x.DataValue).FirstOrDefault() ?? "0").ToString()),
                                    AutoGenerateFieldEndPoint = bool.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint).Select(x => x.DataValue).FirstOrDefault() ?? "False").ToString()),
                                    Order = long.Parse((c.dr.dr.field.Where(x => x.FieldDefinitionId == RSEntityTypes.RSFieldDefinition_Order).Select(x => x.DataValue).FirstOrDefault() ?? "0").ToString()),
                                    Disabled = c.dr.dr.e.Disabled
                                }).ToList();

            if (tempDef.Count > 0)
            {
                definitionsToSave.AddRange(tempDef);
            }
        }

        /// <summary>
        /// Returns the entities of the given type together with those of every type that derives
        /// from it, directly or through further levels.
        /// </summary>
        public List<RSEntity> LoadEntityType(Guid entityTypeID)
        {
            var entityTypes = new List<Guid>();
            entityTypes = PopulateWithChildren(entityTypeID);

            return GetEntityTypeData(entityTypes);
        }

        /// <summary>
        /// Collects the given type and, recursively, every definition whose BaseTypeID points to
        /// it, each parent before its children. With A as base of B and C, and B as base of D, the
        /// result is A, B, D, C. The base-type chain must not loop back on itself, since the
        /// recursion keeps no visited set and would not end.
        /// </summary>
        private List<Guid> PopulateWithChildren(Guid entityTypeID)
        {
            var result = new List<Guid>();
            result.Add(entityTypeID);
            foreach (var item in DataStore.Definitions.GetList().Where(x => x.BaseTypeID == entityTypeID).ToList())
            {
                result.AddRange(PopulateWithChildren(item.ID));
            }

            return result;
        }

        private List<RSEntity> GetEntityTypeData(List<Guid> entityTypeID)
        {
            // The shared system, user and definition data is fetched on the first call only; later
            // calls filter the same cached list.
            if (_firstLoadData == null)
            {
                InitializeFirstLoadData();
            }

            // Columns of every requested type are pooled into one list; if several types list the
            // same column, it appears once for each of them.
            List<RSMetaField> tempColumns = new List<RSMetaField>();
            foreach (var item in entityTypeID)
            {
                var temp = DataStore.Definitions.GetItem(item);
                _log.Debug("----------- Loading " + temp.Caption + " ----------", "GetEntityTypeData");
                tempColumns.AddRange(temp.Columns.Values);
            }

            List<BaseData> dataParts = new List<BaseData>();
            foreach (var dataManager in _dataManagers)
            {
                // Each data manager gets the full type list and three column sets: plain columns
                // by ID, base-reference columns by ID, and other reference columns by their
                // ReferenceEndpointID. Calculated columns are left out of all three, so their
                // values are never requested here.
                var temp = dataManager.GetAllDataItemsOfEntityType(entityTypeID, tempColumns.Where(x => !x.IsCalculated && !x.IsReference).Select(x => x.ID).ToList(),
                                                                                 tempColumns.Where(x => x.IsBaseReference && !x.IsCalculated && x.IsReference).Select(x => x.ID).ToList(),
                                                                                 tempColumns.Where(x => !x.IsBaseReference && !x.IsCalculated && x.IsReference).Select(x => x.ReferenceEndpointID).ToList());
                if (temp.Count > 0)
                {
                    dataParts.AddRange(temp);
                }
            }

            // Cached items are appended after all data-manager items, and only those whose
            // EntityTypeId is one of the requested types.
            var firstLoadData = _firstLoadData.Where(x => entityTypeID.Contains(x.EntityTypeId)).ToList();
            if (firstLoadData.Count > 0)
            {
                dataParts.AddRange(firstLoadData);
            }

            var result = new List<RSEntity>();
            // With no parts at all, ExtractData is skipped and an empty list is returned.
            if (dataParts.Count > 0)
            {
                _log.Debug("----------- Extract data ----------", "GetEntityTypeData");
                result = ExtractData(dataParts);
            }

            // A forced full garbage collection runs only when more than 1000 entities were
            // extracted, so 1001 triggers it but 1000 does not.
            if (result.Count > 1000)
            {
                GC.Collect();
            }

            return result;
        }

        /// <summary>
        /// Produces one meta entity for each overwritten field value found in data, skipping
        /// entities of the language-string type. The input entities are left as they are; the new
        /// entities are only returned. An entity with two overwritten fields yields two meta
        /// entities.
        /// </summary>
        private List<RSEntity> GenerateOverwrittenFieldData(List<RSEntity> data)
        {
            List<RSEntity> overwrittenValues = new List<RSEntity>();
            // Always build the overwritten.
            var entity = data.Where(x => x.FieldData.Any(y => y.Value.Overwritten == true) && x.EntityTypeId != RSEntityTypes.RSLanguageString).ToList();
            if (entity.Count > 0)
            {
                // These IDs name the meta entity type and its fixed fields; every generated entity
                // is built from them.
                Guid metaEntityID = new Guid("C289405F-CE04-45EF-A488-4AABE7F90A63");
                Guid entityTypeIDFieldID = new Guid("30504644-3BE2-48DA-BF58-78D55D5199A5");
                Guid fieldDefinitionIDFieldID = new Guid("D999B260-2459-4C78-B51B-2A47A0B88E5D");
                Guid overwrittenValueFieldID = new Guid("22B30D8F-0589-46AE-A909-07BE88290B2E");
                Guid overwrittenFieldDefinitionIDsFieldID = new Guid("D250AE02-30F0-4646-B300-5C00CD32836B");
                Guid organizationIDFieldID = new Guid("4319C401-D32A-4A4B-8766-296FA137D2B3");
                Guid departmentIDFieldID = new Guid("412202FE-FCBD-4487-98B0-D4B5AFCD949C");

                // The meta type's remaining columns are looked up once and kept in
                // overwrittenExtraFieldDefinitionCache, so later calls reuse that list without
                // reading the definition again.
                if (overwrittenExtraFieldDefinitionCache == null)
                {
                    var temp = DataStore.Definitions.GetItem(metaEntityID);
                    List<Guid> listOfPredefinedFields = new List<Guid>() { entityTypeIDFieldID, fieldDefinitionIDFieldID, overwrittenValueFieldID, overwrittenFieldDefinitionIDsFieldID, organizationIDFieldID, departmentIDFieldID };
                    overwrittenExtraFieldDefinitionCache = temp.Columns.Where(x => !listOfPredefinedFields.Contains(x.Key)).Select(x => x.Key).ToList();
                }

                // Create rsDataRepositoryItem for overwritten values
                foreach (var item in entity)
                {
                    foreach (var overwrittenItem in item.FieldData.Values.Where(x => x.Overwritten).ToList())
                    {
                        // A failure for one field is logged and only that field's meta entity is
                        // lost; the loop moves on to the next overwritten field.
                        try
                        {
                            // A missing overwritten value is skipped only for entities from the
                            // definition data manager. From any other source it still yields a
                            // meta entity whose value field stays unset, after a warning.
                            if (overwrittenItem.OverwrittenValue == null && item.Source == RSEntityTypes.RSDefinitionDataManager)
                                continue;

                            RSEntity entityModel = new RSEntity();
                            entityModel.BaseTypeId = metaEntityID;
                            entityModel.EntityTypeId = metaEntityID;
                            // Each meta entity gets a new random Id, so calling this twice on the
                            // same data yields entities with different Ids.
                            entityModel.Id = Guid.NewGuid();

                            RSField entityTypeId = new RSField();
                            entityTypeId.DataValue = item.EntityTypeId.ToString();
                            entityTypeId.FieldDefinitionId = entityTypeIDFieldID;

                            RSField fieldId = new RSField();
                            fieldId.DataValue = overwrittenItem.FieldDefinitionId.ToString();
                            fieldId.FieldDefinitionId = fieldDefinitionIDFieldID;

                            RSField overwrittenValue = new RSField();
                            if (overwrittenItem.OverwrittenValue != null)
                            {
                                overwrittenValue.DataValue = overwrittenItem.OverwrittenValue.ToString();
                            }
                            else
                            {
                                _log.Warning("BuildDataModel: overwrittenValue is a nullvalue", "GenerateOverwrittenFieldData");
                            }
                            overwrittenValue.FieldDefinitionId = overwrittenValueFieldID;

                            // The field-IDs list, organization and department fields are added
                            // without a value.
                            RSField overwrittenFieldDefinitionIDs = new RSField();
                            overwrittenFieldDefinitionIDs.FieldDefinitionId = overwrittenFieldDefinitionIDsFieldID;

                            RSField organizationID = new RSField();
                            organizationID.FieldDefinitionId = organizationIDFieldID;

                            RSField departmentID = new RSField();
                            departmentID.FieldDefinitionId = departmentIDFieldID;

                            entityModel.FieldData.Add(entityTypeId.FieldDefinitionId, entityTypeId);
                            entityModel.FieldData.Add(fieldId.FieldDefinitionId, fieldId);
                            entityModel.FieldData.Add(overwrittenFieldDefinitionIDs.FieldDefinitionId, overwrittenFieldDefinitionIDs);
                            entityModel.FieldData.Add(organizationID.FieldDefinitionId, organizationID);
                            entityModel.FieldData.Add(departmentID.FieldDefinitionId, departmentID);
                            entityModel.FieldData.Add(overwrittenValue.FieldDefinitionId, overwrittenValue);

                            // Every other column of the meta definition is added with no value, so
                            // each generated entity also carries those columns.
                            foreach (var extraField in overwrittenExtraFieldDefinitionCache)
                            {
                                entityModel.FieldData.Add(extraField, new RSField() { FieldDefinitionId = extraField });
                            }

                            overwrittenValues.Add(entityModel);
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error in BuildDataModel:", ex, "GenerateOverwrittenFieldData");
                        }
                    }
                }
            }
            return overwrittenValues;
        }

        /// <summary>
        /// Replaces the shared cache with system, user and definition data, in that order, which is
        /// also the order in which these items reach ExtractData.
        /// </summary>
        private void InitializeFirstLoadData()
        {
            _firstLoadData = new List<BaseData>();

            _log.Debug("----------- Get system data ----------", "InitializeFirstLoadData");
            _firstLoadData.AddRange(GetSystemData());

            _log.Debug("----------- Get user data ----------", "InitializeFirstLoadData");
            _firstLoadData.AddRange(GetUserData());

            _log.Debug("----------- Get definitions data ----------", "InitializeFirstLoadData");
            _firstLoadData.AddRange(GetDefinitionData());
        }
    }
}
