/*
 * Builds the repository's definition model from stored entity and field definitions and turns
 * system-manager configuration into entity and field rows. BuildDefinitionModel merges definitions
 * that share an Id and adds generated many-reference fields to RSPart. It then converts each
 * entity into an RSMetaEntity with its columns and hands the list to the data store passed in;
 * LoadDefinition later reads definitions back from DataStore. The GetComponentSettingRSEntity,
 * GetComponentsRSEntity and GetSystemConfigurationRSEntity methods each return a flat list of
 * BaseData rows, with each EntityData placed after its FieldData rows and every row sourced as
 * RSSystemManager. AuthenticateUser resolves an account by name and then delegates to the user
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data.Classes.System;
using Library.Data.Definition;

namespace Library.Data
{
    public partial class Datarepository :  IDataRepository
    {
        #region PRIVATE



        /// <summary>
        /// Reads every entity and field definition and replaces the store's current definitions
        /// with the result. Entities sharing an Id become one RSMetaEntity, and its columns come
        /// from the field list after the generated RSPart fields have been added.
        /// </summary>
        private void BuildDefinitionModel(IDataStore cacheStore)
        {
            List<EntityDefinition> entityDefinitions;
            List<FieldDefinition> fieldDefinitions;
            // Both lists are filled by GetAllDefinitions. fieldDefinitions is extended in place
            // below, so generated fields take part in the column lookups as if they had been
            // loaded.
            GetAllDefinitions(out entityDefinitions, out fieldDefinitions);
            var definitionTypes = new List<RSMetaEntity>();

            var baseTypeCollection = new Dictionary<Guid, List<Guid>>();

            // Definitions sharing an Id are collapsed to one (non-plugin preferred) before base types are
            // resolved, because baseTypeCollection.Add throws on a duplicate key. The later GroupBy
            // uses the full list, so the non-plugin preference and the PluginDependencies merge
            // there see every definition with that Id.
            var allEntityDefinitions = entityDefinitions;
            // Example: for an Id with a plugin copy and a non-plugin copy, the non-plugin copy is
            // kept; if both copies are plugin-defined, the first in load order is kept. A group
            // always has at least one member, so the fallback never yields null.
            entityDefinitions = entityDefinitions.GroupBy(e => e.Id).Select(g => g.Where(x => !x.PluginDefined).FirstOrDefault() ?? g.FirstOrDefault()).ToList();

            foreach (var entity in entityDefinitions)
            {
                var baseTypes = new List<Guid>();
                // The lookup runs against the deduplicated list, so each Id resolves to a single
                // definition.
                GetBaseTypes(entityDefinitions, entity,  baseTypes);
                baseTypeCollection.Add(entity.Id, baseTypes);
            }


            // When no RSPart definition exists, no generated fields are added and the rest of the
            // build runs unchanged.
            var part = entityDefinitions.Where(x => x.Id == RSEntityTypes.RSPart).FirstOrDefault();

            if (part != null)
            {
                // The components are entities that are their own base type or whose base type is
                // one of the two proxy item types, with RSPart itself excluded.
                var components = entityDefinitions.Where(x=>x.Id != RSEntityTypes.RSPart).Where(x => x.BaseTypeId == x.Id ||  x.BaseTypeId == RSEntityTypes.RSViewModelProxyItem || x.BaseTypeId == RSEntityTypes.RSEventProxyItem).ToList();
                foreach (var component in components)
                {
                    // Adds one reference field per component to RSPart, captioned with the
                    // component caption plus "s" and "Parts" as its destination caption. The field
                    // Id and endpoint Id keep the component Id from its ninth character onward and
                    // replace its first eight hex digits with a fixed prefix. For example,
                    // component 1234abcd-5678-… yields field 70401be1-5678-… and endpoint
                    // 80401be1-5678-…, so the Ids are repeatable across builds. The field is a
                    // many reference and is flagged as a many-reference endpoint, has an empty
                    // source, and turns off both auto-generate flags.
                    fieldDefinitions.Add(
                        AddNewFieldDefinitionField(part.Id, 
                        component.Caption + "s", "Parts", component.Id, 
                        new Guid("70401be1" + component.Id.ToString().Substring(8)), 
                        new Guid("80401be1" + component.Id.ToString().Substring(8)), false,
                        true, true, true, new Guid(), false, false));
                }
            }
            // The pipeline is built once per distinct Id. It reselects the current entity the same
            // way as the deduplication above, collects that entity's fields, and adds the endpoint
            // fields named by their EndPointId that are flagged ManyReferenceEndPoint. Union drops
            // repeated instances, so references that are already among the fields are not doubled.
            // ToDictionary still throws if two different field definitions in the union share an
            // Id. PluginDependencies is merged from every definition in the group, not only from
            // the chosen one.
            definitionTypes =
                allEntityDefinitions.GroupBy(entity => entity.Id).Select(groupedEntity => new {GroupedEntity = groupedEntity})
                    // get current entity (eliminate pluginDefined entities, if all are pluginDefined return first)
                    .Select(
                        c =>
                            new
                            {
                                c.GroupedEntity,
                                CurrentEntity =
                                    c.GroupedEntity.Where(x => !x.PluginDefined).FirstOrDefault() != null ? c.GroupedEntity.Where(x => !x.PluginDefined).FirstOrDefault() : c.GroupedEntity.FirstOrDefault()
                            })
                    // get all fields
                    .Select(
                        c =>
                            new
                            {
                                c.GroupedEntity,
                                c.CurrentEntity,
                                CurrentFields = fieldDefinitions.Where(x => x.EntityTypeId == c.CurrentEntity.Id)
                            })
                    // get reference fields
                    .Select(
                        c =>
                            new
                            {
                                c.GroupedEntity,
                                c.CurrentEntity,
                                CurrentFields = c.CurrentFields,
                                CurrentReferences = c.CurrentFields.Where(x => x.IsReference && !x.ManyReferenceEndPoint).ToList()
                            })
                    // get many to many reference end points
                    .Select(
                        c =>
                            new
                            {
                                c.GroupedEntity,
                                c.CurrentEntity,
                                c.CurrentFields,
                                c.CurrentReferences,
                                CurrentReferenceEndpoints = fieldDefinitions.Where(x => c.CurrentFields.Select(y => y.EndPointId).Contains(x.Id) && x.ManyReferenceEndPoint).ToList()
                            })
                            // Construct RSMetaEntity
                    .Select(c => new RSMetaEntity()
                    {
                        ID = c.CurrentEntity.Id,
                        BaseTypeID = c.CurrentEntity.BaseTypeId,
                        Caption = c.CurrentEntity.Caption,
                        CreateDate = c.CurrentEntity.CreateDate,
                        LastUpdate = c.CurrentEntity.LastUpdate,
                        Disabled = c.CurrentEntity.Disabled,
                        Published = c.CurrentEntity.Published,
                        IsReadOnly = c.CurrentEntity.IsReadOnly,
                        PluginDependencies = c.GroupedEntity.SelectMany(x => x.PluginDependencies).ToList(),
                        Source = c.CurrentEntity.Source,
                        Columns = c.CurrentFields.Union(c.CurrentReferences).Union(c.CurrentReferenceEndpoints).Select(x => AddNewRSMetaField(x.Caption, x.DataTypeId, x.Id, x.EndPointId, x.IsCaption, x.IsReference, x.ManyReference, false, x.AutoGenerateField)).ToDictionary(x => x.ID),
                        IsDimension = c.CurrentEntity.IsDimension
                    })
                    .ToList();

            // The store receives the complete list in one call, after every column has been
            // resolved.
            cacheStore.SetCurrentDefinitions(definitionTypes);
        }

        private List<FieldDefinition> AddIntervalProperties()
        {
            var fields = new List<FieldDefinition>();
            var startfield = new FieldDefinition()
            {
                AutoGenerateField = true,
                Caption = "IntervalStart",
                DataTypeId = RSEntityTypes.RSDateTime,
                EntityTypeId = RSEntityTypes.RSInterval,
                Id = RSEntityTypes.RSInterval_IntervalStart,
                IsCaption = true,
                IsReadOnly = false,
                Published = true,
                IsRequired = true,
                Order = 0
            };
            fields.Add(startfield);

            var endField = new FieldDefinition()
            {
                AutoGenerateField = true,
                Caption = "IntervalEnd",
                DataTypeId = RSEntityTypes.RSDateTime,
                EntityTypeId = RSEntityTypes.RSInterval,
                Id = RSEntityTypes.RSInterval_IntervalEnd,
                IsCaption = false,
                IsReadOnly = false,
                Published = true,
                IsRequired = true,
                Order = 1
            };

            fields.Add(endField);

            return fields;
        }

        /// <summary>
        /// Returns a one-element list holding the RSInterval entity definition, which serves as its
        /// own base type.
        /// </summary>
        private List<EntityDefinition> AddIntervalType()
        {

            var Entities = new List<EntityDefinition>();
            var interval = new EntityDefinition()
            {
                Id = RSEntityTypes.RSInterval,
                BaseTypeId = RSEntityTypes.RSInterval,
                Caption = "RSInterval",
                IsDimension = false,
                IsReadOnly = false,
                Published = true
            };


            Entities.Add(interval);
            return Entities;
        }



        #endregion
        #region IDataRepository Members

        /// <summary>
        /// Returns an empty Guid when no account matches; otherwise it returns whatever the user
        /// manager's AuthenticateUser returns for that user.
        /// </summary>
        public Guid AuthenticateUser(string userName, string password)
        {
            try
            {
                // The account name is compared with ==, which is an ordinal, case-sensitive match,
                // and the first matching user wins.
                var user = _userManager.GetUsers().Where(x => x.AccountName == userName).FirstOrDefault();

                if (user == null)
                {
                    return new Guid();
                }
                {
                    // LoginCount goes up before the password is checked, so it counts attempts on
                    // existing accounts whether or not they succeed.
                    LoginCount++;
                    return _userManager.AuthenticateUser(user, password);
                }

            }
            catch (Exception ex)
            {
                _log.Error("Error in AuthenticateUser:", ex, "AuthenticateUser");
                // The bare throw keeps the original stack trace after the error is logged.
                throw;
            }
        }
        /// <summary>
        /// Performs no action and always reports success.
        /// </summary>
        public bool ResetInstallation()
        {
            return true;
        }
        /// <summary>
        /// Returns whatever DataStore currently holds. It does not rebuild the model, so the result
        /// reflects the last SetCurrentDefinitions made on that store.
        /// </summary>
        public List<RSMetaEntity> LoadDefinition()
        {
            return DataStore.GetCurrentDefinitions();
        }

        /// <summary>
        /// Shortcut for a plain, non-reference field. Each call gets a fresh random endpoint Id, so
        /// two calls never share one.
        /// </summary>
        private RSMetaField AddNewRSMetaField(string caption, Guid dataType, Guid fieldID, bool isCaption, bool autoGenerateField = true)
        {
            return AddNewRSMetaField(caption,dataType,fieldID,Guid.NewGuid(),isCaption,false,false, false,autoGenerateField);
        }

        /// <summary>
        /// Every meta field built here is marked required and published, with an empty source Guid.
        /// </summary>
        private RSMetaField AddNewRSMetaField(string caption, Guid dataType, Guid fieldID, Guid endpointId, bool isCaption, bool isReference, bool manyReference, bool isBaseReference, bool autoGenerateField = true)
        {
            return new RSMetaField()
            {
                Caption = caption,
                DataType = dataType,
                ID = fieldID,
                IsCaption = isCaption,
                IsReference = isReference,
                IsBaseReference = isBaseReference,
                ReferenceEndpointID = endpointId,
                Required = true,
                ManyReference = manyReference,
                Published = true,
                Source = new Guid(),
                AutoGenerateField = autoGenerateField
            };
        }

        /// <summary>
        /// Shortcut for a non-reference field definition, with an empty destination caption, an
        /// empty endpoint Id, and destination auto-generation turned off.
        /// </summary>
        private FieldDefinition AddNewFieldDefinitionField(Guid entityTypeId, string caption, Guid dataType, Guid fieldID, bool isCaption, Guid source, bool autogeneratefield = true, string category = "")
        {
            return AddNewFieldDefinitionField(entityTypeId, caption,"",dataType,fieldID,new Guid(), isCaption,false, false,false,source,autogeneratefield, false, category);
        }

        /// <summary>
        /// Field definitions built here are never required and are always published; every other
        /// value comes straight from the arguments.
        /// </summary>
        private FieldDefinition AddNewFieldDefinitionField(Guid entityTypeId, string caption, string destinationCaption, Guid dataType, Guid fieldID, Guid endpointId, bool isCaption, bool isReference, bool manyReference, bool manyReferenceEndPoint, Guid source, bool autogeneratefield = true, bool autogenerateDestinationfield = true, string category = "")
        {
            return new FieldDefinition()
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
        }


        /// <summary>
        /// For N configured settings this returns 4N rows: name, value and component reference
        /// fields for each setting, followed by the setting entity itself.
        /// </summary>
        private List<BaseData> GetComponentSettingRSEntity()
        {
            var componentSettings = _systemManager.GetSystemConfiguration().ComponentSettings;
            var rsEntities = new List<BaseData>();

            foreach (var setting in componentSettings)
            {
                var rsi_ComponentSetting = new EntityData();

                rsi_ComponentSetting.EntityTypeId = RSEntityTypes.RSComponentSetting;

                // The setting's own Id becomes the entity Id, so the three field rows and the
                // entity row join on it.
                rsi_ComponentSetting.Id = setting.Id;
                rsi_ComponentSetting.Source = RSEntityTypes.RSSystemManager;

                rsEntities.Add(new FieldData
                {
                    FieldDefinitionId = RSEntityTypes.RSComponentSetting_SettingName,
                    DataValue = setting.SettingName,
                    Source = RSEntityTypes.RSSystemManager,
                    EntityId = rsi_ComponentSetting.Id,
                    EntityTypeId = rsi_ComponentSetting.EntityTypeId

                });

                rsEntities.Add(new FieldData
                {
                    FieldDefinitionId = RSEntityTypes.RSComponentSetting_SettingValue,
                    DataValue = setting.Value,
                    Source = RSEntityTypes.RSSystemManager,
                    EntityId = rsi_ComponentSetting.Id,
                    EntityTypeId = rsi_ComponentSetting.EntityTypeId

                });

                // The owning component is stored as a one-element Guid list, which is the same
                // shape used for reference values elsewhere in this file.
                rsEntities.Add(new FieldData
                {
                    FieldDefinitionId = RSEntityTypes.RSComponent_ComponentSettingsReference,
                    DataValue = new List<Guid> {setting.ComponentID},
                    Source = RSEntityTypes.RSSystemManager,
                    EntityId = rsi_ComponentSetting.Id,
                    EntityTypeId = rsi_ComponentSetting.EntityTypeId

                });

                rsEntities.Add(rsi_ComponentSetting);
            }
            return rsEntities;
        }



        /// <summary>
        /// Returns three rows per available component: caption, description, and then the entity
        /// typed by ResolveEntityType and keyed by ComponentId.
        /// </summary>
        private List<BaseData> GetComponentsRSEntity()
        {
            var components = _systemManager.GetAvailableComponents();

            var config = _systemManager.GetSystemConfiguration();

             
            var rsEntities = new List<BaseData>();

            foreach (var component in components)
            {
                var rsi_Component = new EntityData();

                rsi_Component.EntityTypeId = ResolveEntityType(component);

                rsi_Component.Id = component.ComponentId;
                rsi_Component.Source = RSEntityTypes.RSSystemManager;


                rsEntities.Add(new FieldData
                {
                    FieldDefinitionId = RSEntityTypes.RSComponent_ComponentCaptionField,
                    DataValue = component.ComponentCaption,
                    Source = RSEntityTypes.RSSystemManager,
                    EntityId = rsi_Component.Id,
                    EntityTypeId = rsi_Component.EntityTypeId

                });

                rsEntities.Add(new FieldData
                {
                    FieldDefinitionId = RSEntityTypes.RSComponent_ComponentDescriptionField,
                    DataValue = component.ComponentDescription,
                    Source = RSEntityTypes.RSSystemManager,
                    EntityId = rsi_Component.Id,
                    EntityTypeId = rsi_Component.EntityTypeId

                });
                rsEntities.Add(rsi_Component);
            }
            return rsEntities;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. For example, an object
        /// implementing both IDataManager and ICache resolves to RSDataManager. A component that
        /// matches only IComponent is also typed as RSDataManager, and anything else gets an empty
        /// Guid.
        /// </summary>
        private Guid ResolveEntityType(object component)
        {
            if (component is IPluginManager)
            {
                return RSEntityTypes.RSPluginManager;
            }

            if (component is IDataManager)
            {
                return RSEntityTypes.RSDataManager;
            }

            if (component is IUserManager)
            {
                return RSEntityTypes.RSUserManager;
            }

            if (component is ICache)
            {
                return RSEntityTypes.RSCacheManager; 
            }

            if (component is IDataStore)
            {
                return RSEntityTypes.RSDataStore; 
            }
            
            if (component is IComponent)
            {
                return RSEntityTypes.RSDataManager;
            }

            return new Guid();
        }

        /// <summary>
        /// Return a list of entityData that have been generated from the system configuration
        /// </summary>
        /// <returns>A list of entityData with system configuration</returns>
        private List<BaseData> GetSystemConfigurationRSEntity()
        {


            // Returns seven rows: six system-manager fields, then one system-manager entity.
            var rsEntities = new List<BaseData>();

            var rsi_SystemManagerData = new EntityData();

            rsi_SystemManagerData.EntityTypeId = RSEntityTypes.RSSystemManager;

            // A new random Id is generated on every call, so repeated calls describe the system
            // manager under different entity Ids.
            rsi_SystemManagerData.Id = Guid.NewGuid();
            rsi_SystemManagerData.Source = RSEntityTypes.RSSystemManager;

            var configuration = _systemManager.GetSystemConfiguration();

            //DataManagers list should not contain systemmanager references
            var dataManagers = configuration.DataManagers;
            // No copy is made, so these Remove calls change the collection that the configuration
            // returned. Each call removes only the first matching entry.
            dataManagers.Remove(configuration.CacheManager);
            dataManagers.Remove(configuration.UserManager);

            foreach (var pluginManager in configuration.PluginManagers)
            {
                dataManagers.Remove(pluginManager);
            }

            // The installation Id is the only value that gets serialized; the remaining fields
            // hold Guids or Guid lists directly.
            rsEntities.Add(new FieldData
            {
                FieldDefinitionId = RSEntityTypes.RSSystemManager_InstallationIDField,
                DataValue = _serializer.SerializeObject(configuration.InstallationID),
                Source = RSEntityTypes.RSSystemManager,
                EntityId = rsi_SystemManagerData.Id,
                EntityTypeId = rsi_SystemManagerData.EntityTypeId

            });

            rsEntities.Add(new FieldData
            {
                FieldDefinitionId = RSEntityTypes.RSSystemManager_CacheManagerReference,
                DataValue = new List<Guid> { configuration.CacheManager },
                Source = RSEntityTypes.RSSystemManager,
                EntityId = rsi_SystemManagerData.Id,
                EntityTypeId = rsi_SystemManagerData.EntityTypeId

            });


            rsEntities.Add(new FieldData
            {
                FieldDefinitionId = RSEntityTypes.RSSystemManager_UserManagerReference,
                DataValue = new List<Guid> { configuration.UserManager },
                Source = RSEntityTypes.RSSystemManager,
                EntityId = rsi_SystemManagerData.Id,
                EntityTypeId = rsi_SystemManagerData.EntityTypeId

            });

            // This holds the filtered collection, without the cache manager, the user manager or
            // any plugin manager.
            rsEntities.Add(new FieldData
            {
                FieldDefinitionId = RSEntityTypes.RSSystemManager_DataManagersReference,
                DataValue = dataManagers,
                Source = RSEntityTypes.RSSystemManager,
                EntityId = rsi_SystemManagerData.Id,
                EntityTypeId = rsi_SystemManagerData.EntityTypeId

            });

            rsEntities.Add(new FieldData
            {
                FieldDefinitionId = RSEntityTypes.RSSystemManager_DefaultDataManagerReference,
                DataValue = new List<Guid> { configuration.DefaultDataManager },
                Source = RSEntityTypes.RSSystemManager,
                EntityId = rsi_SystemManagerData.Id,
                EntityTypeId = rsi_SystemManagerData.EntityTypeId

            });

            rsEntities.Add(new FieldData
            {
                FieldDefinitionId = RSEntityTypes.RSSystemManager_PluginManagersReference,
                DataValue = configuration.PluginManagers,
                Source = RSEntityTypes.RSSystemManager,
                EntityId = rsi_SystemManagerData.Id,
                EntityTypeId = rsi_SystemManagerData.EntityTypeId

            });


            // The entity row goes last, after all of its field rows, which matches the order used
            // by the other builders.
            rsEntities.Add(rsi_SystemManagerData);

            return rsEntities;
        }
        #endregion
    }
}
