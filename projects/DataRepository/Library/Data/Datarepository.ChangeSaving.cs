/*
 * Turns changes merged into the in-memory model into entity and field records, and hands queued
 * records to the data managers. The ChangeMergedInModelEvent handler adds each change to
 * NewRecievedChanges. SaveChangeBaseItem drains that queue in batches through ConvertToSaveItem,
 * which appends EntityData and FieldData entries to _rsentitiesToSaveList and _rsfieldsToSaveList.
 * SaveNewItems and SaveFieldChanges pass records to managers by matching Source, and report any
 * failure to DataStore before rethrowing. All of these share the queue, the two save lists and
 * auditLogBlackList.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy;

namespace Library.Data
{
    using DataRepositoryShared = global::DataRepositoryShared;

    public partial class Datarepository : IDataRepository
    {

        #region Saving by manager

        /// <summary>
        /// Each manager in _dataManagers gets the items whose Source equals its ComponentId, and
        /// the configured default manager gets every item whatever its Source. Read-only managers
        /// are not filtered out here. The GUIDs returned by each manager are concatenated in
        /// manager order. If one manager throws, its items are reported as failed and the exception
        /// propagates, so later managers are skipped and the GUIDs gathered so far are discarded.
        /// </summary>
        private List<Guid> SaveNewItems(List<EntityData> newItems)
        {
            List<Guid> dedupedList = new List<Guid>();
            foreach (IDataManager manager in _dataManagers)
            {
                // The configuration is read again for each item inside the predicate, so a
                // default-manager change during the loop would affect items differently.
                List<BaseData> managerChange = newItems.Where(x => x.Source == manager.ComponentId || manager.ComponentId == _systemManager.GetSystemConfiguration().DefaultDataManager).ToList<BaseData>();
                try
                {
                    dedupedList.AddRange(manager.SaveDataItems(managerChange));
                }
                catch (Exception ex)
                {
                    DataStore.ReportSaveChangesFailed(managerChange.Select(x => x.ChangeGuid).ToList(), GetExceptionInformation(ex));
                    throw;
                }
                
            }
            return dedupedList;
        }

        /// <summary>
        /// Builds a failure text from the current thread's name, the full stack trace of ex, and
        /// then its first frames listed one per line, each indented by its frame index.
        /// </summary>
        private string GetExceptionInformation(Exception ex)
        {
            int MAX_FRAMES = 20;
            var stackTrace = new System.Diagnostics.StackTrace(ex);
            var str = new StringBuilder();
            str.Append(string.Format("Thread name: {0}\n", Thread.CurrentThread.Name));
            str.Append("Stack trace:\n");
            str.Append(stackTrace.ToString());
            str.Append("Individual stack frames:\n");
            // Caps the listed frames at 20, so a 35-frame trace lists frames 0 to 19, and an
            // exception with no frames lists none.
            int framesToUse = stackTrace.FrameCount < MAX_FRAMES ? stackTrace.FrameCount : MAX_FRAMES;
            for (int f = 0; f < framesToUse; f++)
            {
                // Frame 3 gets three leading spaces, so the list visibly steps inward with depth.
                str.Append("".PadLeft(f, ' '));
                str.Append(stackTrace.GetFrame(f).ToString());
                str.Append("\n");
            }
            return str.ToString();
        }

        /// <summary>
        /// Uses the same Source-or-default filter as SaveNewItems, but for a single manager. When
        /// nothing matches, the manager is not called and an empty list is returned.
        /// </summary>
        private List<Guid> SaveFieldChanges(IEnumerable<FieldData> extractedFields, IDataManager manager)
        {
            List<BaseData> managerChanged = extractedFields.Where(f => f.Source == manager.ComponentId || manager.ComponentId == _systemManager.GetSystemConfiguration().DefaultDataManager).ToList<BaseData>();
            if (managerChanged.Count > 0)
            {
                // Only non-default managers log the count, because the default one receives every
                // field and would log on each call.
                if (manager.ComponentId != _systemManager.GetSystemConfiguration().DefaultDataManager)
                {
                    _log.Debug($"Saving {managerChanged.Count} fields to manager", "SaveFieldChanges");
                }
                try
                {
                    return manager.SaveDataItems(managerChanged);
                }
                catch (Exception ex)
                {
                    // Reports only this manager's change GUIDs as failed, then rethrows so the
                    // caller sees the original exception.
                    DataStore.ReportSaveChangesFailed(managerChanged.Select(x => x.ChangeGuid).ToList(), GetExceptionInformation(ex));
                    throw;
                }
                
            }
            else
            {
                return new List<Guid>();
            }
        }

        #endregion

        #region Extracting changes

        /// <summary>
        /// Extract new entities, ready to be sent to the DataManagers
        /// </summary>
        private List<EntityData> ExtractNewEntities(List<EntityData> newItems)
        {
            //Filter out all the available managers. 
            var availableManagers = _dataManagers.Where(d => !d.ReadOnlyDataManager()).Select(d => new
            {
                id = d.ComponentId,
                Default = d.ComponentId == _systemManager.GetSystemConfiguration().DefaultDataManager
            });

            // Gives Guid.Empty when the default manager is read-only or not loaded, because
            // FirstOrDefault on a Guid sequence returns the zero value.
            var defaultManagerGuid = availableManagers.Where(x => x.Default).Select(x => x.id).FirstOrDefault();

            // Inner join on EntityTypeId, so items with no current definition are dropped. The
            // item's own Source is kept if it names a writable manager, otherwise the definition's
            // Source is used if writable, otherwise the default. For example, an item sourced from
            // a read-only manager whose definition names a writable one is redirected to that
            // writable manager. Only type, id, disabled flag and the resolved Source are copied.
            return newItems.Join(DataStore.GetCurrentDefinitions(), i => i.EntityTypeId, definition => definition.ID, (i, definition) =>
            {
                return new EntityData()
                {
                    EntityTypeId = i.EntityTypeId,
                    Id = i.Id,
                    Disabled = i.Disabled,
                    Source = (availableManagers.Where(x => x.id == i.Source).FirstOrDefault() != null
                    ? i.Source
                    : (availableManagers.Where(x => x.id == definition.Source).FirstOrDefault() != null
                    ? definition.Source
                    : defaultManagerGuid))
                };
            }).ToList();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Queues the merged change for the next SaveChangeBaseItem pass and counts it.
        /// </summary>
        void _DataStore_ChangeMergedInModelEvent(object sender, DataRepositoryShared.Syncronization.ChangeMergedInModelEventArgs e)
        {
            NewRecievedChanges.AddItem(e.Change);
            _changeCounter++;
        }

        void _DataStore_DefinitionModelResetEvent(object sender, DataRepositoryShared.Syncronization.DefinitionModelResetEventArgs e)
        {
            
        }

        void _DataStore_DataModelResetEvent(object sender, DataRepositoryShared.Syncronization.DataModelResetEventArgs e)
        {
        }

        void _DataStore_ChangeRecievedEvent(object sender, DataRepositoryShared.Syncronization.ChangeRecievedEventArgs e)
        {
        }
        #endregion

        #region Saving ChangeBase

        /// <summary>
        /// Takes at most 5000 of the oldest queued changes and converts them into save-list
        /// entries. Conversion is skipped entirely while the two save lists together hold 100000 or
        /// more entries, so the queue grows instead. A change leaves the queue only when its
        /// conversion did not throw, so failed ones stay and are picked up on a later call.
        /// </summary>
        private void SaveChangeBaseItem()
        {
            try
            {
                if (NewRecievedChanges == null)
                {
                    return;
                }
                // Combined backlog of records already converted but not yet handed on, used as the
                // throttle.
                long cacheSize = _rsentitiesToSaveList.Count() + _rsfieldsToSaveList.Count();

                if (cacheSize < 100000)
                {
                    // Orders by ChangeDate so the oldest changes are converted first. The full
                    // count is logged before the batch is cut to 5000.
                    List<DataRepositoryShared.Syncronization.ChangeBase> workList = NewRecievedChanges.GetList().OrderBy(x=>x.ChangeDate).ToList();
                    _log.Debug("Changes waiting to be saved:" + workList.Count, "SaveChangeBaseItem");
                    workList = workList.Take(5000).ToList();


                    // New-entity changes are converted before plain field changes, so within a
                    // batch every entity record is queued ahead of the standalone field records.
                    foreach (DataRepositoryShared.Syncronization.ChangeBase i in workList.Where(x => x.NewEntity != null).ToList())
                    {
                        try
                        {
                            // Stamps the change id onto the new entity before conversion.
                            i.NewEntity.ChangeID = i.Id;
                            ConvertToSaveItem(i);
                            NewRecievedChanges.RemoveItem(i);
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error in SaveChangeBaseItem saving new entity to RSEntityModel:", ex, "SaveChangeBaseItem");
                        }
                    }

                    foreach (DataRepositoryShared.Syncronization.ChangeBase i in workList.Where(x => x.NewEntity == null).ToList())
                    {
                        try
                        {
                            ConvertToSaveItem(i);
                            NewRecievedChanges.RemoveItem(i);
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error in SaveChangeBaseItem saving change to RSEntityModel:", ex, "SaveChangeBaseItem");
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-change handlers, such as reading the queue, so
                // the pass ends with a log entry instead of an exception.
                _log.Error("Error in SaveChangeBaseItem:", ex, "SaveChangeBaseItem");
            }
        }

        /// <summary>
        /// Dispatches one change. A disabled new entity becomes a deletion record, an enabled one
        /// becomes an entity record plus its fields, and a change without NewEntity is a single
        /// field change. Compressed snapshots return without queuing anything, yet the caller still
        /// removes them from the queue because nothing was thrown.
        /// </summary>
        private void ConvertToSaveItem(DataRepositoryShared.Syncronization.ChangeBase change)
        {

            // snapshots should not be saved on the DataServer
            if (DataRepositoryShared.RSEntityTypes.IsCompressedSnapshotChange(change))
                return;

            // "new entity"
            if (change.NewEntity != null)
            {
                if (change.NewEntity.Disabled)
                {
                    DeleteEntity(change);
                }
                else
                {
                    SaveEntity(change);
                }
            }
            else
            {
                SaveField(change);
            }
        }

        /// <summary>
        /// Returns false and queues nothing when the entity type is unknown, the field is not one
        /// of its columns, the column is calculated, or a reference endpoint cannot be resolved. On
        /// the true path, AuditLog is called once, even if GetReferenceInfo returned null and no
        /// record was queued.
        /// </summary>
        private bool SaveField(DataRepositoryShared.Syncronization.ChangeBase change)
        {
            DataRepositoryShared.Syncronization.RSMetaEntity entity = DataStore.Definitions.GetItem(change.EntityTypeID);
            if (entity != null && entity.Columns.ContainsKey(change.FieldID))
            {
                DataRepositoryShared.Syncronization.RSMetaField col = entity.Columns[change.FieldID];
                if (col.IsCalculated)
                    return false;

                var entityID = change.EntityInstanceID;
                var propertyName = col.Caption;
                var dataType = col.DataType;
                var entityType = entity.ID;
                var fieldID = col.ID;
                bool isBaseReference;
                // A reference that is not a base reference is stored on the other side, so the
                // column, instance id (ReferenceID), type and caption are switched to the endpoint
                // column of the referenced entity type.
                if (col.IsReference && !col.IsBaseReference)
                {
                    DataRepositoryShared.Syncronization.RSMetaEntity referenceEntity = DataStore.Definitions.GetItem(col.DataType);
                    if (referenceEntity == null || !referenceEntity.Columns.ContainsKey(col.ReferenceEndpointID))
                    {
                        return false;
                    }
                    col = referenceEntity.Columns[col.ReferenceEndpointID];
                    entityID = change.ReferenceID;
                    propertyName = col.Caption;
                    dataType = col.DataType;
                    entityType = referenceEntity.ID;
                    fieldID = col.ID;
                    isBaseReference = false;
                }
                else
                {
                    // Also true for non-reference columns, where the flag does not matter because
                    // the plain-value branch is taken.
                    isBaseReference = true;
                }

                object value = "";

                // After a redirect this tests the endpoint column, not the column the change
                // named.
                if (!col.IsReference)
                {
                    value = change.Value;
                    CreateRSFieldToSave(change, entityID, dataType, entityType, fieldID, col, value);
                }
                // New reference information
                else
                {
                    // reference is multychoice field
                    if (col.IsReference && change.Value is List<Guid>)
                    {
                        // Handle records saved in the old way (one record per related record)
                        if (!isBaseReference)
                        {
                            // Queues one record per linked instance, keyed by that link's id. A
                            // list of three GUIDs gives up to three records, and a link whose
                            // property cannot be read is skipped.
                            foreach (Guid link in change.Value as List<Guid>)
                            {
                                List<Guid> val = GetReferenceInfo(link, propertyName);
                                if (val != null)
                                    CreateRSFieldToSave(change, link, DataRepositoryShared.RSEntityTypes.RSReference, entityType, fieldID, col, val);
                            }
                        }
                        // Handle records saved in the new way (one records with a list of related record)
                        else
                        {
                            // Reads the whole reference list for the single instance from the live
                            // model, rather than using change.Value.
                            List<Guid> val = GetReferenceInfo(entityID, propertyName);
                            if (val != null)
                                CreateRSFieldToSave(change, entityID, DataRepositoryShared.RSEntityTypes.RSReference, entityType, fieldID, col, val);
                        }
                    }
                    // reference is not multychoice field
                    else
                    {
                        List<Guid> val = GetReferenceInfo(entityID, propertyName);
                        if (val != null)
                            CreateRSFieldToSave(change, entityID, DataRepositoryShared.RSEntityTypes.RSReference, entityType, fieldID, col, val);
                    }
                }

                AuditLog(change, entity, false);
                return true;
            }
            return false;
        }

        private void CreateRSFieldToSave(DataRepositoryShared.Syncronization.ChangeBase change
            , Guid entityID, Guid dataType, Guid entityType, Guid fieldID, DataRepositoryShared.Syncronization.RSMetaField fieldDefinition, object dataValue)
        {
            // Source comes from the column definition actually used, which is the endpoint column
            // after a redirect. addEntry returns a nullable GUID.
            var newItem = _rsfieldsToSaveList.addEntry(new FieldData()
            {
                DataValue = dataValue,
                DataType = dataType,
                LastUpdate = change.ChangeDate,
                EntityId = entityID,
                EntityTypeId = entityType,
                FieldDefinitionId = fieldID,
                Source = fieldDefinition.Source,
                ChangeGuid = change.Id
            });

            // A returned GUID is reported to DataStore as saved right away, before any manager has
            // stored the record.
            if (newItem != null)
            {
                DataStore.ReportSavedChanges(new List<Guid>() { newItem.Value });
            }
        }

        /// <summary>
        /// Reads the named property from the instance in the server's data model. A reference
        /// collection yields its item IDs, and a single proxy item yields a one-element list. Any
        /// other value, including null, yields an empty list, which callers still queue. Null is
        /// returned when the instance is missing or the property read throws, and callers then
        /// queue nothing.
        /// </summary>
        private List<Guid> GetReferenceInfo(Guid entityID, string propertyName)
        {
            List<Guid> references = new List<Guid>();
            dynamic entity = _systemManager.ServerClient.GetDataModel().GetItem(entityID);
            if (entity != null)
            {
                try
                {
                    dynamic value = ALNEVIO.RSProduction.Utils.TypeHelper.GetProperty(entity, propertyName);
                    if (value is RSReferenceCollectionBase)
                    {
                        references = ((RSReferenceCollectionBase)value).Select(x => x.ID).ToList();
                    }
                    else if (value is IRSProxyItem)
                    {
                        references = new List<Guid>();
                        references.Add(value.ID);
                    }
                    else
                    {
                        references = new List<Guid>();
                    }
                }
                catch
                {
                    return null; //No collection existing
                }
                return references;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Queues an enabled entity record, then feeds each field of the new entity through
        /// SaveField as a synthetic change with a fresh Id. That change inherits the parent's date,
        /// instance id and source client. SaveField's result is ignored, so rejected fields such as
        /// calculated ones are silently skipped.
        /// </summary>
        private void SaveEntity(DataRepositoryShared.Syncronization.ChangeBase change)
        {
            _rsentitiesToSaveList.addEntry(new EntityData()
            {
                ChangeGuid = change.Id,
                Disabled = false,
                EntityTypeId = change.NewEntity.EntityTypeId,
                Id = change.NewEntity.Id,
                LastUpdate = change.ChangeDate
            });
            foreach (KeyValuePair<Guid, DataRepositoryShared.Data.RSField> item in change.NewEntity.FieldData)
            {
                //Create a ChangeBase for each field
                SaveField(new DataRepositoryShared.Syncronization.ChangeBase()
                {
                    ChangeDate = change.ChangeDate,
                    EntityInstanceID = change.EntityInstanceID,
                    FieldID = item.Key,
                    Id = Guid.NewGuid(),
                    Value = item.Value.DataValue,
                    EntityTypeID = change.NewEntity.EntityTypeId,
                    SourceClientID = change.SourceClientID
                });
            }
        }

        /// <summary>
        /// Queues only a disabled entity record, with no field records and no LastUpdate, and calls
        /// AuditLog with no entity definition.
        /// </summary>
        private void DeleteEntity(DataRepositoryShared.Syncronization.ChangeBase change)
        {
            _rsentitiesToSaveList.addEntry(new EntityData()
            {
                ChangeGuid = change.Id,
                Disabled = true,
                EntityTypeId = change.NewEntity.EntityTypeId,
                Id = change.NewEntity.Id
            });
            AuditLog(change, null, true);
        }
        #endregion

        #region Saving internal items

        /// <summary>
        /// Fills auditLogBlackList with a fixed set of entity type ids, mixing named constants,
        /// literal GUIDs and Guid.Empty. Each call appends the whole set again.
        /// </summary>
        private void PopulateLogBlacklist()
        {
            auditLogBlackList.Add(Guid.Empty);
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSPageHistory);
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSOfficeToolsClient);
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSSystemEventWorkflowBinding);
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSSystemEvent);
            auditLogBlackList.Add(new Guid("815600d3-0c46-4935-971b-b819c6a19093"));
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSIOInterface);
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.MQTTDataTag);
            auditLogBlackList.Add(new Guid("386480ba-e007-4f8b-a647-53faa4519a02"));
            auditLogBlackList.Add(new Guid("c9fe2f13-d5a1-48b0-81f5-b542a0a7ce40"));
            auditLogBlackList.Add(new Guid("73b9e8db-75c1-48ae-b04d-baada308f815"));
            auditLogBlackList.Add(new Guid("60249382-9d0f-4fc3-9b92-17361df9dc24"));
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSProducingUnitCycle);
            auditLogBlackList.Add(new Guid("c0e96304-9f5a-4fe1-819a-5946ee14b850"));
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSProducingUnitWorkTimeScrap);
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSServerInstance);
            auditLogBlackList.Add(new Guid("9270b6a7-9fda-4deb-8ffe-99e3a29bee5f"));
            auditLogBlackList.Add(DataRepositoryShared.RSEntityTypes.RSServerClient);
        }

        #endregion
    }


}
