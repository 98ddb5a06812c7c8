/*
 * Builds the repository's built-in schema and system records and runs its background loops. The
 * definition builders return fixed lists of entity and field definitions for the system's own
 * types (entities, fields, methods, method parameters, system messages) and for users and roles.
 * GetUserData turns the user manager's accounts into entity and field records. GetBaseTypes walks
 * a definition's base-type chain. Three endless loops, each meant to own a thread, sleep and then
 * run the save, prepare-save or update workers. The save and prepare-save loops write their
 * timings and run counts into members that are shared with other members of the class.
 */
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using Library.Data.Definition;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Unity;
using System.Windows.Forms;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// Returns the two user-manager types, user and user role, as root types: each has its
        /// BaseTypeId equal to its own Id, which is the test GetBaseTypes uses to stop climbing.
        /// Source marks the user manager as their owner, while the definitions from
        /// GetBaseDefinitionEntities set no Source.
        /// </summary>
        private IEnumerable<EntityDefinition> GetUserEntityDefinition()
        {
            var entityDefinitions = new List<EntityDefinition>();

            // new DateTime() is the default value, DateTime.MinValue, so these definitions carry
            // no real creation time.
            entityDefinitions.Add(new EntityDefinition()
            {
                BaseTypeId = RSEntityTypes.RSUser,
                Id = RSEntityTypes.RSUser,
                Caption = "User",
                CreateDate = new DateTime(),
                Published = true,
                Source = RSEntityTypes.RSUserManager
            });
            entityDefinitions.Add(new EntityDefinition()
            {
                BaseTypeId = RSEntityTypes.RSUserRole,
                Id = RSEntityTypes.RSUserRole,
                Caption = "UserRole",
                CreateDate = new DateTime(),
                Published = true,
                Source = RSEntityTypes.RSUserManager
            });
            return entityDefinitions;
        }

        /// <summary>
        /// Collects into types the Id of definition followed by each ancestor's Id, nearest first,
        /// by following BaseTypeId through entityDefinitions. Example: if C has base B and B is its
        /// own base, the result is [C, B, RSDataProxyItem]. The list is appended to, not cleared,
        /// so the caller supplies the list, normally empty.
        /// </summary>
        private static void GetBaseTypes(List<EntityDefinition> entityDefinitions, EntityDefinition definition, List<Guid> types)
        {
            types.Add(definition.Id);
            // A definition whose BaseTypeId equals its own Id is a root and ends the recursion.
            if (definition.Id != definition.BaseTypeId)
            {
                // If the base type is not in entityDefinitions, the walk stops here and
                // RSDataProxyItem is not appended, because that only happens on the root branch.
                var baseType = entityDefinitions.Where(x => x.Id == definition.BaseTypeId).FirstOrDefault();
                if (baseType != null)
                    GetBaseTypes(entityDefinitions, baseType, types);
            }
            else
            {
                // Every root except the event-proxy and view-model-proxy items gets
                // RSDataProxyItem as an implied last ancestor. The Contains check keeps it from
                // being added twice, for example when RSDataProxyItem is itself the root reached.
                if (definition.Id != RSEntityTypes.RSEventProxyItem && definition.Id != RSEntityTypes.RSViewModelProxyItem && !types.Contains(RSEntityTypes.RSDataProxyItem))
                    types.Add(RSEntityTypes.RSDataProxyItem);
            }
        }

        /// <summary>
        /// Lists the field definitions of the built-in schema types, in the order the entries are
        /// written below. Two overloads of AddNewFieldDefinitionField are used. The short form
        /// takes owning type, caption, value type, field id, a flag, the owning manager, a flag and
        /// a group name; the group is one of "", "ReferenceSettings", "Misc" or "Calculated".
        /// </summary>
        private List<FieldDefinition> GetBaseDefinitionFields()
        {
            // The long entries, such as BaseType/ChildTypes, give two captions and two field ids:
            // one pair sits on the owning type and the other on the target entity definition.
            // EndpointId is the only short entry passing false in the seventh argument.
            // ReturnDataType and the method parameter's DataType are the only long entries passing
            // false in the next-to-last argument.
            var fieldDefinitions = new List<FieldDefinition>
            {
                AddNewFieldDefinitionField(
                        RSEntityTypes.RSEntityDefinition,
                        "Name",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSEntityDefinition_Caption,
                        true,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                  AddNewFieldDefinitionField(
                        RSEntityTypes.RSEntityDefinition,
                        "IsReadOnly",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSEntityDefinition_IsReadOnly,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSEntityDefinition,
                        "IsPublished",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSEntityDefinition_Published,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                      AddNewFieldDefinitionField(
                        RSEntityTypes.RSEntityDefinition,
                        "IsDimension",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSEntityDefinition_IsDimension,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSEntityDefinition,
                        "BaseType",
                        "ChildTypes",
                        RSEntityTypes.RSEntityDefinition,
                        RSEntityTypes.RSEntityDefinition_BaseTypeId,
                        RSEntityTypes.RSEntityDefinition_ChildTypes,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "Name",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_Caption,
                        true,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "Category",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_Category,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "DestinationCaption",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_DestinationCaption,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "ReferenceSettings"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "DefaultValue",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_DefaultValue,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "GuiEditor",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_GuiEditor,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Misc"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "CalculationQuery",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_CalculationQuery,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Calculated"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "AutoGenerateField",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_AutoGenerateField,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsCalculatedField",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsCalculatedField,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Calculated"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsAction",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsAction,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Misc"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsWorkFlow",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsWorkFlow,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Misc"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsCaption",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsCaption,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsManyReference",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsManyReference,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "ReferenceSettings"),
                     AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsManyReferenceEndPoint",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "ReferenceSettings"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsReadOnly",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsReadOnly,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Misc"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsReference",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsReference,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "ReferenceSettings"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsRequired",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsRequired,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Misc"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsUnique",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_IsUnique,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Misc"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "IsPublished",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_Published,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "Description",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSFieldDefinition_Description,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "ExecutionType",
                        RSEntityTypes.RSInt,
                        RSEntityTypes.RSFieldDefinition_ExecutionType,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "Calculated"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "AutoGenerateFieldEndPoint",
                        RSEntityTypes.RSBool,
                        RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "ReferenceSettings"),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "Order",
                        RSEntityTypes.RSInt,
                        RSEntityTypes.RSFieldDefinition_Order,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "EndpointId",
                        RSEntityTypes.RSGuid,
                        RSEntityTypes.RSFieldDefinition_EndpointId,
                        false,
                        RSEntityTypes.RSSystemManager,
                        false,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "DataType",
                        "DataTypeChilds",
                        RSEntityTypes.RSEntityDefinition,
                        RSEntityTypes.RSFieldDefinition_DataTypeId,
                        RSEntityTypes.RSEntityDefinition_DataTypeChilds,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSFieldDefinition,
                        "EntityType",
                        "FieldDefinitions",
                        RSEntityTypes.RSEntityDefinition,
                        RSEntityTypes.RSFieldDefinition_EntityTypeId,
                        RSEntityTypes.RSEntityDefinition_FieldDefinitions,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodDefinition,
                        "EntityType",
                        "Methods",
                        RSEntityTypes.RSEntityDefinition,
                        RSEntityTypes.RSMethodDefinition_EntityDefinition,
                        RSEntityTypes.RSEntityDefinition_Methods,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodDefinition,
                        "ReturnDataType",
                        "MethodDataTypes",
                        RSEntityTypes.RSEntityDefinition,
                        RSEntityTypes.RSMethodDefinition_ReturnDataType,
                        RSEntityTypes.RSEntityDefinition_MethodDataTypes,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        false,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodDefinition,
                        "Name",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSMethodDefinition_Caption,
                        true,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodDefinition,
                        "MethodBody",
                        RSEntityTypes.RSPythonString,
                        RSEntityTypes.RSMethodDefinition_MethodBody,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodParameterDefinition,
                        "Method",
                        "Parameters",
                        RSEntityTypes.RSMethodDefinition,
                        RSEntityTypes.RSMethodParameterDefinition_MethodDefinition,
                        RSEntityTypes.RSEntityDefinition_Parameters,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodParameterDefinition,
                        "Name",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSMethodParameterDefinitionn_Caption,
                        true,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSMethodParameterDefinition,
                        "DataType",
                        "MethodParameterDataTypes",
                        RSEntityTypes.RSEntityDefinition,
                        RSEntityTypes.RSMethodParameterDefinition_DataType,
                        RSEntityTypes.RSEntityDefinition_MethodParametersDataTypes,
                        false,
                        true,
                        false,
                        true, RSEntityTypes.RSSystemManager,
                        true,
                        false,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSSystemMessage,
                        "Header",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSSystemMessage_Header,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSSystemMessage,
                        "MessageType",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSSystemMessage_MessageType,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSSystemMessage,
                        "Message",
                        RSEntityTypes.RSString,
                        RSEntityTypes.RSSystemMessage_Message,
                        false,
                        RSEntityTypes.RSSystemManager,
                        true,
                        ""),
                    AddNewFieldDefinitionField(
                        RSEntityTypes.RSSystemMessage,
                        "TimeStamp",
                        RSEntityTypes.RSDateTime,
                        RSEntityTypes.RSSystemMessage_TimeStamp,
                        true,
                        RSEntityTypes.RSSystemManager,
                        true,
                        "")
            };
            // The list is built fresh on each call, so callers may change it without affecting
            // later calls.
            return fieldDefinitions;
        }

        /// <summary>
        /// Returns the five built-in schema types: entity, field, system message, method and method
        /// parameter. Each is its own base type, so each is a root for GetBaseTypes and gains
        /// RSDataProxyItem as its implied ancestor. The fields these types own come from
        /// GetBaseDefinitionFields, matched by the owning type id.
        /// </summary>
        private IEnumerable<EntityDefinition> GetBaseDefinitionEntities()
        {
            var entityDefinitions = new List<EntityDefinition>();

            entityDefinitions.Add(new EntityDefinition()
            {
                BaseTypeId = RSEntityTypes.RSEntityDefinition,
                Id = RSEntityTypes.RSEntityDefinition,
                Caption = "Entity",
                CreateDate = new DateTime(),
                Published = true
            });
            entityDefinitions.Add(new EntityDefinition()
            {
                BaseTypeId = RSEntityTypes.RSFieldDefinition,
                Id = RSEntityTypes.RSFieldDefinition,
                Caption = "FieldDefinition",
                CreateDate = new DateTime(),
                Published = true
            });
            entityDefinitions.Add(new EntityDefinition()
            {
                BaseTypeId = RSEntityTypes.RSSystemMessage,
                Id = RSEntityTypes.RSSystemMessage,
                Caption = "SystemMessage",
                CreateDate = new DateTime(),
                Published = true
            });
            entityDefinitions.Add(new EntityDefinition()
            {
                Id = RSEntityTypes.RSMethodDefinition,
                BaseTypeId = RSEntityTypes.RSMethodDefinition,
                Caption = "Method",
                CreateDate = new DateTime(),
                Published = true
            });
            entityDefinitions.Add(new EntityDefinition()
            {
                Id = RSEntityTypes.RSMethodParameterDefinition,
                BaseTypeId = RSEntityTypes.RSMethodParameterDefinition,
                Caption = "MethodParameter",
                CreateDate = new DateTime(),
                Published = true
            });

            return entityDefinitions;
        }

        /// <summary>
        /// Reads every user from the user manager and turns each into one EntityData of type RSUser
        /// plus four FieldData records: user name, display name, password and roles. Each record is
        /// keyed by the user's GUID and stamped with the user manager's ComponentId as Source.
        /// </summary>
        private IEnumerable<BaseData> GetUserData()
        {
            var users = _userManager.GetUsers();
            var data = new List<BaseData>();
            // For each user, the four field records go into the list before their entity record.
            // Code that relies on list order sees fields first. If there are no users, the result
            // is an empty list.
            foreach (var user in users)
            {
                var userEntity = new EntityData()
                {
                    EntityTypeId = RSEntityTypes.RSUser,
                    Id = user.GUID,
                    Source = _userManager.ComponentId
                };
                // EntityId and EntityTypeId are copied from userEntity so that each field record
                // points at the entity added after it.
                data.Add(new FieldData()
                {
                    FieldDefinitionId = RSEntityTypes.RSUser_UserName,
                    Source = _userManager.ComponentId,
                    EntityId = userEntity.Id,
                    EntityTypeId = userEntity.EntityTypeId,
                    DataValue = user.AccountName
                });
                data.Add(new FieldData()
                {
                    FieldDefinitionId = RSEntityTypes.RSUser_DisplayName,
                    Source = _userManager.ComponentId,
                    EntityId = userEntity.Id,
                    EntityTypeId = userEntity.EntityTypeId,
                    DataValue = user.DisplayName
                });
                data.Add(new FieldData()
                {
                    FieldDefinitionId = RSEntityTypes.RSUser_Password,
                    Source = _userManager.ComponentId,
                    EntityId = userEntity.Id,
                    EntityTypeId = userEntity.EntityTypeId,
                    DataValue = user.Password

                });
                // DataValue holds user.Roles as returned by the user manager, without any
                // conversion here.
                data.Add(new FieldData()
                {
                    FieldDefinitionId = RSEntityTypes.RSUser_UserRoles,
                    Source = _userManager.ComponentId,
                    EntityId = userEntity.Id,
                    EntityTypeId = userEntity.EntityTypeId,
                    DataValue = user.Roles

                });
                data.Add(userEntity);

            }

            return data;
        }

        /// <summary>
        /// Returns the next reading of the CPU counter, widened from the counter's float to double.
        /// </summary>
        public double getCurrentCpuUsage()
        {
            return (double)_cpuCounter.NextValue();
        }

        /// <summary>
        /// Appends the literal "MB" to the counter's number formatted as a string, so callers get
        /// text rather than a number they can compute with.
        /// </summary>
        public string getAvailableRAM()
        {
            return _ramCounter.NextValue() + "MB";
        }
        /// <summary>
        /// Returns the process memory counter's next reading as a double, with no unit attached,
        /// unlike getAvailableRAM.
        /// </summary>
        public double getProcessRAM()
        {
            return _processRAM.NextValue();
        }

        /// <summary>
        /// Merges all entity and field definitions into one list of the common base type, entity
        /// definitions first.
        /// </summary>
        public List<BaseDefinition> GetAllDefinitions()
        {
            // These initial lists are replaced, because the overload assigns both out parameters.
            var entityDefinitions = new List<EntityDefinition>();
            var fieldDefinitions = new List<FieldDefinition>();
            GetAllDefinitions(out entityDefinitions, out fieldDefinitions);

            // Union drops items that BaseDefinition's equality treats as duplicates and keeps the
            // first one found, so an item seen twice appears once.
            return entityDefinitions.Cast<BaseDefinition>().Union(fieldDefinitions.Cast<BaseDefinition>()).ToList();
        }

        /// <summary>
        /// Returns the stored installation id without computing it.
        /// </summary>
        public long GetInstallationID()
        {
            return _installationID;
        }

        /// <summary>
        /// Gathers the system configuration, component and component-setting records into one list,
        /// in that order.
        /// </summary>
        public List<BaseData> GetSystemData()
        {
            var systemData = new List<BaseData>();

            systemData.AddRange(GetSystemConfigurationRSEntity());
            systemData.AddRange(GetComponentsRSEntity());
            systemData.AddRange(GetComponentSettingRSEntity());

            return systemData;
        }

 
        /// <summary>
        /// Returns a new repository from the parameterless constructor. Nothing from this instance
        /// is passed to it, so any state it has comes from that constructor alone.
        /// </summary>
        public IDataRepository Clone()
        {
            return new Datarepository();
        }

        /// <summary>
        /// Endless save loop meant to own a thread: it sleeps SaveThreadSleepTime, runs
        /// SaveWorkerThread and records timing. The method never returns, so calling it on a
        /// caller's own thread blocks that thread forever.
        /// </summary>
        public void SaveThreadFunction()
        {
            while (true)
            {
                try
                {
                    // The sleep comes before the work, so the first save only runs after one full
                    // interval.
                    Thread.Sleep(this.SaveThreadSleepTime);

                    _log.Debug("Starting new save", "SaveThreadFunction");

                    // Timing uses DateTime.Now, the local wall clock, and the result is measured
                    // in seconds.
                    var savestart = DateTime.Now;

                    this.SaveWorkerThread();

                    var saveTime = (DateTime.Now - savestart).TotalSeconds;

                    LastSaveThreadRunTime = saveTime;
                    // Running mean updated in place: new mean = (old mean × runs + this time) /
                    // (runs + 1). Example: a mean of 2.0 over 3 runs plus a 6.0 s save gives (6 +
                    // 6) / 4 = 3.0. The count is bumped only after this line, so the mean reads
                    // the old count.
                    MeanSaveThreadRunTime = (MeanSaveThreadRunTime * NumberOfSaveThreadRuns + saveTime) / (NumberOfSaveThreadRuns + 1);
                    NumberOfSaveThreadRuns++;
                }
                catch (Exception ex)
                {
                    // Any exception from one pass is logged and the loop goes on to the next
                    // sleep. A failed pass leaves the timing, mean and count as they were.
                    _log.Error("Error in SaveThreadFunction:", ex, "SaveThreadFunction");
                }
            }
        }


        /// <summary>
        /// Endless prepare-save loop with the same shape as the save loop, but it uses
        /// PrepareSaveThreadSleepTime and PrepareSaveWorkerThread. It records only the last run
        /// time and a run count, with no running mean.
        /// </summary>
        public void PrepareSaveThreadFunction()
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(this.PrepareSaveThreadSleepTime);

                    _log.Debug("Starting new prepare save", "PrepareSaveThreadFunction");

                    var savestart = DateTime.Now;

                    this.PrepareSaveWorkerThread();

                    // This measures the whole worker call. PrepareSaveWorkerThread also sets
                    // PrepareSaveTime for its inner step, timed with a different clock.
                    var saveTime = (DateTime.Now - savestart).TotalSeconds;

                    LastPrepareSaveThreadRunTime = saveTime;
                    NumberOfPrepareSaveThreadRuns++;
                }
                catch (Exception ex)
                {
                    // A failing pass is logged and skipped. LastPrepareSaveThreadRunTime and the
                    // run count change only on passes that succeed.
                    _log.Error("Error in PrepareSaveThreadFunction:", ex, "PrepareSaveThreadFunction");
                }
            }
        }

        /// <summary>
        /// Endless update loop: it waits a fixed 10000 ms (10 s), logs how many changes the data
        /// store currently holds and then runs UpdateWorkerThread.
        /// </summary>
        public void UpdateThreadFunction()
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(10000);

                    // The count is read and logged before UpdateWorkerThread runs, so it shows the
                    // pending changes at the start of the pass. If GetCurrentChanges throws, the
                    // update is skipped for that pass.
                    _log.Debug("Number of changes: " + DataStore.GetCurrentChanges().Count, "UpdateThreadFunction");

                    UpdateWorkerThread();
                }
                catch (Exception ex)
                {
                    // The exception is logged and the next pass starts after another 10 s wait.
                    _log.Error("Error in UpdateThreadFunction:", ex, "UpdateThreadFunction");
                }
            }
        }

        /// <summary>
        /// runs the preparesavethread
        /// </summary>
        public void PrepareSaveWorkerThread()
        {
            // Timing uses RSDateTime.Now, unlike the loops, which use DateTime.Now.
            // PrepareSaveTime therefore covers only SaveChangeBaseItem, in seconds.
            var tstart = RSDateTime.Now;

            this.SaveChangeBaseItem();

            // This is set only if SaveChangeBaseItem returns normally. If it throws, the previous
            // value stays and the exception reaches PrepareSaveThreadFunction's handler.
            PrepareSaveTime = (RSDateTime.Now - tstart).TotalSeconds;
        }
    }
}
