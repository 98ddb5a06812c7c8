/*
 * Assembles the full list of entity and field definitions the repository works with. Published
 * definitions from every data manager come first, then the integration definitions declared here,
 * then the interval, user, system and base-definition lists. GetAllDefinitions splits the combined
 * set by type and appends the built-in lists in a fixed order. It then collapses duplicates by Id,
 * so the order of those appends decides which copy survives a clash. Reference fields point to
 * their opposite end through EndPointId, and the system and user lists are built through the
 * AddNewFieldDefinitionField helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Library.Data.Definition;


namespace Library.Data
{
    using DataRepositoryShared = global::DataRepositoryShared;

    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// Fills both out lists from the same merged pool, so entities and fields always come from
        /// one consistent snapshot of the data managers. The result holds one definition per Id,
        /// kept in the order each Id first appears, and each list is rebuilt on every call.
        /// </summary>
        private void GetAllDefinitions(out List<EntityDefinition> entityDefinitions, out List<FieldDefinition> fieldDefinitions)
        {
            // Concat definitions
            var newBaseDefinitions = _dataManagers.SelectMany(x => x.GetDefinitions().Where(y => y.Published)).ToList();
            // The integration definitions go after every manager definition. When a manager and
            // this list both supply a non-plugin definition with the same Id, the manager's copy
            // is therefore the one kept.
            newBaseDefinitions.AddRange(IntegrationBaseDefinitions());

            // OfType splits the mixed BaseDefinition list by runtime type. Any definition that is
            // neither an EntityDefinition nor a FieldDefinition drops out here and is not
            // returned.
            var newEntityDefinitions = newBaseDefinitions.OfType<EntityDefinition>().ToList();
            var newfieldDefinitions = newBaseDefinitions.OfType<FieldDefinition>().ToList();

            // The built-in lists are appended in pairs (interval, user, system, base), each entity
            // list beside its fields. Their order sets precedence on Id clashes, so moving a pair
            // changes which copy wins.
            newEntityDefinitions.AddRange(AddIntervalType());
            newfieldDefinitions.AddRange(AddIntervalProperties());
            newEntityDefinitions.AddRange(GetUserEntityDefinition());
            newfieldDefinitions.AddRange(GetUserFieldDefinitions());
            newEntityDefinitions.AddRange(GetSystemEntityDefinition());
            newfieldDefinitions.AddRange(GetSystemFieldDefinition());
            newEntityDefinitions.AddRange(GetBaseDefinitionEntities());
            newfieldDefinitions.AddRange(GetBaseDefinitionFields());

            // Within each Id group, the first definition not marked PluginDefined is taken, and
            // the group's first entry is used only when every entry is plugin-defined. For
            // example, suppose a data manager supplies a plugin-defined field with Id X and the
            // user list later adds a non-plugin field X. The user field wins even though it comes
            // later, but if both were plugin-defined the manager's copy would win.
            fieldDefinitions =
                newfieldDefinitions.GroupBy(fieldDefinition => fieldDefinition.Id)
                    .Select(g => g.FirstOrDefault(x => !x.PluginDefined) ?? g.FirstOrDefault())
                    .ToList();

            // Entity definitions are collapsed by the same rule as fields, so a built-in entity
            // replaces a plugin-defined one that shares its Id.
            entityDefinitions =
                newEntityDefinitions.GroupBy(entityDefinition => entityDefinition.Id)
                    .Select(g => g.FirstOrDefault(x => !x.PluginDefined) ?? g.FirstOrDefault())
                    .ToList();
        }



        /// <summary>
        /// Builds a new list on each call, describing four integration entity types and the fields
        /// attached to each through EntityTypeId. Each entity's BaseTypeId equals its own Id.
        /// Reference fields name the opposite end's field Id in EndPointId and the type they point
        /// to in DataTypeId.
        /// </summary>
        private List<BaseDefinition> IntegrationBaseDefinitions()
        {
            var baseDefinitions = new List<BaseDefinition>();
            
            // The entity type that the next three fields hang off, through EntityTypeId.
            baseDefinitions.Add(
                new EntityDefinition
                {
                    BaseTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition,
                    Caption = "IntegrationEntity",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition,
                    Published = true
                });

            // IsCaption marks this string field as the one used as the entity's caption.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition,
                    Caption = "Name",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition_Name,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSString,
                    IsCaption = true,
                    AutoGenerateField = true,
                    Published = true
                }
            );

            // Many-valued reference from an integration entity to its integration fields. Its
            // EndPointId is the field Id on the IntegrationFieldDefinition side, and
            // DestinationCaption is the caption shown at that end.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition,
                    Caption = "IntegrationFieldDefinitions",
                    DestinationCaption = "IntegrationEntity",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition_IntegrationFields,
                    EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition_IntegrationEntity,
                    DataTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    IsCaption = false,
                    AutoGenerateField = true,                    
                    Published = true,
                    ManyReference = true,
                    IsReference = true
                }
            );

            // Points to a single RSComponent on this side (ManyReference false), while
            // ManyReferenceEndPoint makes the component end many-valued. One component can
            // therefore be the source of many integration entities.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition,
                    Caption = "Source",
                    DestinationCaption = "IntegrationEntities",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition_SourceComponent,
                    EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition_SourceComponent_EndPointID,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                    IsCaption = false,
                    AutoGenerateField = true,
                    AutoGenerateFieldEndPoint = true,
                    Published = true,
                    ManyReference = false,
                    ManyReferenceEndPoint = true,
                    IsReference = true
                }
            );

            // The entity type describing how one integration entity maps to a repository type. The
            // five fields that follow all belong to it.
            baseDefinitions.Add(
                new EntityDefinition
                {
                    BaseTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                    Caption = "IntegrationEntityMapping",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                    Published = true
                });

            // This caption is computed from _mappingCaptionScript rather than stored. Its Id is a
            // literal Guid written inline, not one of the shared IntegrationTypes constants.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                    Caption = "Name",
                    Id = new Guid("4ee81758-f77d-478f-b587-b69f7bf7b104"),
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSString,
                    IsCaption = true,
                    AutoGenerateField = true,
                    Published = true,
                    IsCalculatedField = true,
                    CalculationQuery = _mappingCaptionScript
                }
            );

            // Each mapping refers to one integration entity definition. ManyReferenceEndPoint
            // makes the definition's end, IntegrationEntityMappings, hold many mappings.
            baseDefinitions.Add(
                 new FieldDefinition()
                 {
                     EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                     Caption = "IntegrationEntityDefinition",
                     DestinationCaption = "IntegrationEntityMappings",
                     Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping_IntegrationEntityDefinition,
                     EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition_IntegrationEntityMappings,
                     DataTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityDefinition,
                     IsCaption = false,
                     AutoGenerateField = true,
                     AutoGenerateFieldEndPoint = true,
                     Published = true,
                     ManyReferenceEndPoint = true,
                     IsReference = true
                 }
             );

            // The filter script is held in a field of type RSPythonString rather than a plain
            // string.
            baseDefinitions.Add(
               new FieldDefinition()
               {
                   EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                   Caption = "FilterScript",
                   Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping_FilterScript,
                   DataTypeId = DataRepositoryShared.RSEntityTypes.RSPythonString,
                   IsCaption = false,
                   AutoGenerateField = true,
                   Published = true
               }
           );

            // Links the mapping to a target entity definition (type RSEntityDefinition). Many
            // mappings may share one target, since ManyReferenceEndPoint is set.
            baseDefinitions.Add(
               new FieldDefinition()
               {
                   EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                   Caption = "ConvertToType",
                   DestinationCaption = "IntegrationEntityMappings",
                   Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping_ConvertToType,
                   EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping_ConvertToType_EndPointID,
                   DataTypeId = DataRepositoryShared.RSEntityTypes.RSEntityDefinition,
                   IsCaption = false,
                   AutoGenerateField = true,
                   AutoGenerateFieldEndPoint = true,
                   Published = true,                   
                   ManyReferenceEndPoint = true,
                   IsReference = true
               }
           );


            // One entity mapping holds many field mappings. The opposite end is the
            // IntegrationFieldMapping_IntegrationEntityMapping field, whose Id is given as
            // EndPointId.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping,
                    Caption = "IntegrationFieldMappings",
                    DestinationCaption = "IntegrationEntityMapping",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationEntityMapping_IntegrationFieldMappings,
                    EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_IntegrationEntityMapping,
                    DataTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                    IsCaption = false,
                    AutoGenerateField = true,
                    AutoGenerateFieldEndPoint = true,
                    Published = true,
                    ManyReference = true,
                    IsReference = true
                }
           );

            // The entity type for a field of an integration entity. Its name, data type and source
            // follow.
            baseDefinitions.Add(
                new EntityDefinition
                {
                    BaseTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    Caption = "IntegrationField",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    Published = true
                });
            // The caption field for integration fields, stored as a plain string.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    Caption = "Name",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition_Name,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSString,
                    IsCaption = true,
                    AutoGenerateField = true,
                    Published = true                    
                }
            );
            // The field's data type is kept as free text (RSString), not as a reference to an
            // entity definition.
            baseDefinitions.Add(
                new FieldDefinition()
                {

                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    Caption = "DataType",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition_DataType,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSString,
                    IsCaption = false,
                    AutoGenerateField = true,
                    Published = true
                }
            );

            // The source component of an integration field. Only the component end is many-valued,
            // since ManyReferenceEndPoint is set and ManyReference is not.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    Caption = "Source",
                    DestinationCaption = "IntegrationFields",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition_SourceComponent,
                    EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition_SourceComponent_EndPointID,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                    IsCaption = false,
                    AutoGenerateField = true,
                    Published = true,
                    ManyReferenceEndPoint = true,
                    IsReference = true
                }
            );

            // The entity type mapping one integration field to a repository field. Its five fields
            // follow.
            baseDefinitions.Add(
                new EntityDefinition
                {
                    BaseTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                    Caption = "IntegrationFieldMapping",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                    Published = true
                });

            // Refers to one integration field definition, whose IntegrationFieldMappings end is
            // many-valued. This reference also carries _convertToDefinitionFieldScript as its
            // CalculationQuery.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                    Caption = "IntegrationFieldDefinition",
                    DestinationCaption = "IntegrationFieldMappings",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_IntegrationFieldDefinition,
                    EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition_IntegrationFieldMappings,
                    DataTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldDefinition,
                    IsCaption = false,
                    AutoGenerateField = true,
                    AutoGenerateFieldEndPoint = true,
                    Published = true,
                    ManyReferenceEndPoint = true,
                    CalculationQuery = _convertToDefinitionFieldScript,
                    IsReference = true
                }
            );

            // A boolean flag stored on each field mapping.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                    Caption = "IDField",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_IDField,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSBool,
                    IsCaption = false,
                    AutoGenerateField = true,
                    Published = true
                }
            );

            // The import and export scripts are both RSPythonString fields on the field mapping.
            baseDefinitions.Add(
               new FieldDefinition()
               {
                   EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                   Caption = "ImportScript",
                   Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_ImportScript,
                   DataTypeId = DataRepositoryShared.RSEntityTypes.RSPythonString,
                   IsCaption = false,
                   AutoGenerateField = true,
                   Published = true
               }
           );

            // The export-side counterpart of ImportScript, with the same type and flags.
            baseDefinitions.Add(
              new FieldDefinition()
              {
                  EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                  Caption = "ExportScript",
                  Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_ExportScript,
                  DataTypeId = DataRepositoryShared.RSEntityTypes.RSPythonString,
                  IsCaption = false,
                  AutoGenerateField = true,
                  Published = true
              }
          );

            // Points to the repository field definition (RSFieldDefinition) that the mapped field
            // converts to. It carries _convertToMappingFieldScript as its CalculationQuery.
            baseDefinitions.Add(
                new FieldDefinition()
                {
                    EntityTypeId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping,
                    Caption = "ConvertToField",
                    DestinationCaption = "IntegrationFieldMappings",
                    Id = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_ConvertToField,
                    EndPointId = DataRepositoryShared.IntegrationTypes.IntegrationFieldMapping_ConvertToField_EndPointID,
                    DataTypeId = DataRepositoryShared.RSEntityTypes.RSFieldDefinition,
                    IsCaption = false,
                    AutoGenerateField = true,
                    AutoGenerateFieldEndPoint = true,
                    Published = true,
                    ManyReferenceEndPoint = true,
                    IsReference = true,
                    CalculationQuery = _convertToMappingFieldScript
                }
            );

            // Fields are listed after the entity they belong to. GetAllDefinitions later separates
            // them by type, so the interleaving has no effect there.
            return baseDefinitions;
        }

        /// <summary>
        /// Fields for the system manager, the component base and component settings. Every entry
        /// passes RSSystemManager as its source. Scalar fields use the seven-argument helper call,
        /// while reference fields use the thirteen-argument call, which takes a caption and an Id
        /// for each end.
        /// </summary>
        private IEnumerable<FieldDefinition> GetSystemFieldDefinition()
        {
            // Among the reference calls, the third boolean is true only for DataManagers and
            // PluginManagers, the two plural captions. The fourth is false only for CacheManager
            // and UserManager. Default DataManager reuses RSDataManager as target but has its own
            // pair of end Ids, so it does not clash with DataManagers.
            var fieldListDefinition = new List<FieldDefinition> {

                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSSystemManager, "InstallationID", DataRepositoryShared.RSEntityTypes.RSLong, DataRepositoryShared.RSEntityTypes.RSSystemManager_InstallationIDField, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSSystemManager, "CacheManager", "SystemManager", DataRepositoryShared.RSEntityTypes.RSCacheManager, DataRepositoryShared.RSEntityTypes.RSSystemManager_CacheManagerReference, DataRepositoryShared.RSEntityTypes.RSCacheManager_SystemManagerReference, false, true, false, false, DataRepositoryShared.RSEntityTypes.RSSystemManager, true, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSSystemManager, "UserManager", "SystemManager", DataRepositoryShared.RSEntityTypes.RSUserManager, DataRepositoryShared.RSEntityTypes.RSSystemManager_UserManagerReference, DataRepositoryShared.RSEntityTypes.RSUserManager_SystemManagerReference, false, true, false, false, DataRepositoryShared.RSEntityTypes.RSSystemManager, true, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSSystemManager, "DataManagers", "SystemManager", DataRepositoryShared.RSEntityTypes.RSDataManager, DataRepositoryShared.RSEntityTypes.RSSystemManager_DataManagersReference, DataRepositoryShared.RSEntityTypes.RSDataManager_SystemManagerReference, false, true, true, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSSystemManager, "Default DataManager", "DefaultDataSource", DataRepositoryShared.RSEntityTypes.RSDataManager, DataRepositoryShared.RSEntityTypes.RSSystemManager_DefaultDataManagerReference, DataRepositoryShared.RSEntityTypes.RSDataManager_SystemManagerReferenceDefault, false, true, false, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSSystemManager, "PluginManagers", "SystemManager", DataRepositoryShared.RSEntityTypes.RSPluginManager, DataRepositoryShared.RSEntityTypes.RSSystemManager_PluginManagersReference, DataRepositoryShared.RSEntityTypes.RSPluginManager_SystemManagerReference, false, true, true, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true, true),

                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSComponent, "ComponentCaption", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSComponent_ComponentCaptionField, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSComponent, "ComponentDescription", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSComponent_ComponentDescriptionField, false, DataRepositoryShared.RSEntityTypes.RSSystemManager, true),

                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSComponentSetting, "SettingName", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSComponentSetting_SettingName, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSComponentSetting, "Value", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSComponentSetting_SettingValue, false, DataRepositoryShared.RSEntityTypes.RSSystemManager, true),
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSComponentSetting, "Component", "ComponentSettings", DataRepositoryShared.RSEntityTypes.RSComponent, DataRepositoryShared.RSEntityTypes.RSComponent_ComponentSettingsReference, DataRepositoryShared.RSEntityTypes.RSComponentSetting_Component, false, true, false, true, DataRepositoryShared.RSEntityTypes.RSSystemManager, true, true)
            };

            // The list is returned as IEnumerable but is a concrete List, which the caller appends
            // with AddRange.
            return fieldListDefinition;
        }

        /// <summary>
        /// Seven system entity types, all with RSSystemManager as Source. SystemManager, Component
        /// and ComponentSetting use their own Id as BaseTypeId. The four manager types use
        /// RSComponent instead, which places them under Component.
        /// </summary>
        private IEnumerable<EntityDefinition> GetSystemEntityDefinition()
        {
            var entityDefinitions = new List<EntityDefinition>();
            // SystemManager is the root type that the system fields above attach to through
            // EntityTypeId.
            entityDefinitions.Add(
                new EntityDefinition
                {
                    BaseTypeId = DataRepositoryShared.RSEntityTypes.RSSystemManager,
                    Caption = "SystemManager",
                    Id = DataRepositoryShared.RSEntityTypes.RSSystemManager,
                    Published = true,
                    Source =  DataRepositoryShared.RSEntityTypes.RSSystemManager
                });
            // Component is the base type for the four manager entities below. The ComponentCaption
            // and ComponentDescription fields are attached to it.
            entityDefinitions.Add(
                new EntityDefinition
                {
                    BaseTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                    Caption = "Component",
                    Id = DataRepositoryShared.RSEntityTypes.RSComponent,
                    Published = true,
                    Source =  DataRepositoryShared.RSEntityTypes.RSSystemManager
                });
            // BaseTypeId RSComponent with a distinct Id makes UserManager a kind of Component. The
            // same pattern repeats for CacheManager, DataManager and PluginManager.
            entityDefinitions.Add(
               new EntityDefinition
               {
                   BaseTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                   Caption = "UserManager",
                   Id = DataRepositoryShared.RSEntityTypes.RSUserManager,
                   Published = true,
                   Source =  DataRepositoryShared.RSEntityTypes.RSSystemManager
               });
            entityDefinitions.Add(
              new EntityDefinition
              {
                  BaseTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                  Caption = "CacheManager",
                  Id = DataRepositoryShared.RSEntityTypes.RSCacheManager,
                  Published = true,
                  Source =  DataRepositoryShared.RSEntityTypes.RSSystemManager
              });
            entityDefinitions.Add(
              new EntityDefinition
              {
                  BaseTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                  Caption = "DataManager",
                  Id = DataRepositoryShared.RSEntityTypes.RSDataManager,
                  Published = true,
                  Source =  DataRepositoryShared.RSEntityTypes.RSSystemManager
              });
            entityDefinitions.Add(
             new EntityDefinition
             {
                 BaseTypeId = DataRepositoryShared.RSEntityTypes.RSComponent,
                 Caption = "PluginManager",
                 Id = DataRepositoryShared.RSEntityTypes.RSPluginManager,
                 Published = true,
                 Source =  DataRepositoryShared.RSEntityTypes.RSSystemManager
             });
            // CreateDate is set to the default DateTime value (DateTime.MinValue), not to the
            // current time.
            entityDefinitions.Add(
             new EntityDefinition
             {
                 BaseTypeId = DataRepositoryShared.RSEntityTypes.RSComponentSetting,
                 Id = DataRepositoryShared.RSEntityTypes.RSComponentSetting,
                 Caption = "RSComponentSetting",
                 CreateDate = new DateTime(),
                 Published = true,
                 Source = DataRepositoryShared.RSEntityTypes.RSSystemManager
             });
            // The entity order here has no effect on deduplication, since every Id in this list is
            // distinct.
            return entityDefinitions;
        }
        /// <summary>
        /// Fields for user roles and users, all passing RSUserManager as source. Name on the role
        /// and UserName on the user are created with the caption flag set to true. UserRoles links
        /// each user to many roles.
        /// </summary>
        private IEnumerable<FieldDefinition> GetUserFieldDefinitions()
        {
            var fieldListDefinition = new List<FieldDefinition>{
                AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSUserRole, "Name", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSUserRole_Name, true, DataRepositoryShared.RSEntityTypes.RSUserManager, true)
            };
            // The helper call has no required flag, so IsRequired is set on the returned object
            // before it is added to the list.
            var f = AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSUser, "UserName", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSUser_UserName, true, DataRepositoryShared.RSEntityTypes.RSUserManager, true);
            f.IsRequired = true;
            fieldListDefinition.Add(f);
            fieldListDefinition.Add(AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSUser, "DisplayName", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSUser_DisplayName, false, DataRepositoryShared.RSEntityTypes.RSUserManager, true));
            // Password is stored as an RSString field and, like UserName, is marked required after
            // creation.
            var fp = AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSUser, "Password", DataRepositoryShared.RSEntityTypes.RSString, DataRepositoryShared.RSEntityTypes.RSUser_Password, false, DataRepositoryShared.RSEntityTypes.RSUserManager, true);
            fp.IsRequired = true;
            fieldListDefinition.Add(fp);
            // A reference call whose two end Ids are RSUser_UserRoles on the user side and
            // RSUserRole_RSUsers on the role side.
            fieldListDefinition.Add(AddNewFieldDefinitionField(DataRepositoryShared.RSEntityTypes.RSUser, "UserRoles", " Users", DataRepositoryShared.RSEntityTypes.RSUserRole, DataRepositoryShared.RSEntityTypes.RSUser_UserRoles, DataRepositoryShared.RSEntityTypes.RSUserRole_RSUsers, false, true, true, true, DataRepositoryShared.RSEntityTypes.RSUserManager, true, true));
            // Role fields come first and user fields after; the order only matters for the
            // first-wins rule in GetAllDefinitions if an Id repeats.
            return fieldListDefinition;
        }
    }
}
