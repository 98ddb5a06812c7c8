/*
 * Turns incoming changed data into change records in the data store, and saves pending entity and
 * field data through the data managers. UpdateDataModel splits changed entities into those already
 * in DataModel and those absent from it. The absent ones, with their field data from this change
 * set and from _initialLoadFieldData, become new-item changes through AddNewItemToDataStore; field
 * data for other entities becomes value changes or reference add and remove changes. SaveChanges
 * gives each pending record a target manager, routes definitions, system fields and users to their
 * own save methods, and then removes from the pending lists every record whose change ID came back
 * as saved.
 */
namespace Library.Data
{
    using ALNEVIO.RSProduction.Data.Client.Model;
    using ALNEVIO.RSProduction.Framework;
    using ALNEVIO.RSProduction.Framework.Data;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI;
    using ALNEVIO.RSProduction.Utils;
    using global::DataRepositoryShared;
    using global::DataRepositoryShared.Data;
    using global::DataRepositoryShared.Syncronization;
    using Library.Data.Classes.System;
    using Library.DataProxy;
    using Library.DataProxy.Helpers;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// Builds change records from one batch and pushes them into DataStore, with managerID as
        /// both Source and SourceClientID; new-item changes go in first, then value and reference
        /// changes.
        /// </summary>
        private void UpdateDataModel(Guid managerID, List<BaseData> changedData)
        {
            // An empty batch does nothing.
            if (changedData.Count() > 0)
            {
                List<EntityData> entityData = changedData.OfType<EntityData>().ToList();
                IList<IRSProxyItem> dataModelItems = DataModel.GetAllItems();

                // Keeps the changed entities whose Id matches an item already in DataModel; the
                // result selector returns the incoming entity, not the model item.
                List<EntityData> newData = entityData
                    .Join(dataModelItems, entity => entity.Id, existing => existing.ID, (entity, existing) => { return entity; })
                    .ToList();

                // IDs of changed entities with no model item; besides driving the new-item path,
                // these also count as valid reference targets in the remove and add checks below.
                List<Guid> itemsToDelete = entityData.Except(newData).Select(x => x.Id).ToList();
                // Collects field data for those absent entities from both the initial load and
                // this batch; Union drops duplicates by default equality.
                List<FieldData> FieldDataToUpdate = _initialLoadFieldData.Union(changedData.OfType<FieldData>()).Join(itemsToDelete, item => item.EntityId, id => id, (item, id) => { return item; }).ToList();
                // The absent entities and their collected fields are converted together by
                // ExtractData into whole RSEntity objects.
                List<RSEntity> itemsToAdd = this.ExtractData(entityData.Except(newData).Union<BaseData>(FieldDataToUpdate).ToList());
                // Field data for entities that are not being created here; only these can produce
                // value or reference changes.
                List<FieldData> newFieldData = changedData.OfType<FieldData>().Except(FieldDataToUpdate).ToList();

                // Keeps fields whose column definition is not a reference; a field whose
                // FieldDefinitionId matches no column in the current definitions drops out here
                // and lands in dataToCheckAgainst.
                List<FieldData> dataToPotentialReferences = newFieldData
                    .Join(_dataStore.GetCurrentDefinitions().SelectMany(x => x.Columns), c => c.FieldDefinitionId, d => d.Key, (c, d) => new { c, d })
                    .Where(c => c.d.Value.IsReference == false)
                    .Select(c => c.c).ToList();

                IEnumerable<FieldData> dataToCheckAgainst = newFieldData.Except(dataToPotentialReferences);
                // Each non-reference field becomes a NewItem-mode change carrying its serialized
                // value.
                List<ChangeBase> newReferences = dataToPotentialReferences.Select(x => new ChangeBase()
                {
                    ChangeDate = DateTime.Now,
                    EntityInstanceID = x.EntityId,
                    EntityTypeID = x.EntityTypeId,
                    FieldID = x.FieldDefinitionId,
                    Id = Guid.NewGuid(),
                    Value = _serializer.SerializeObject(x.DataValue),
                    Mode = ReferenceChangeMode.NewItem,
                    Source = managerID,
                    SourceClientID = managerID,
                }).ToList();

                // New entities are written to the store before any of the changes in
                // newReferences, which are only added at the end.
                foreach (var newItem in itemsToAdd)
                {
                    AddNewItemToDataStore(newItem, managerID);
                }

                // Joining with model items drops fields whose entity is not in DataModel.
                foreach (var item in dataToCheckAgainst.Join(dataModelItems, r => r.EntityId, entity => entity.ID, (r, entity) => new { r, entity }).ToList())
                {
                    // Reference values are expected as a List<Guid>; any other type throws
                    // InvalidCastException.
                    List<Guid> value = (List<Guid>)item.r.DataValue;
                    // The column is looked up by field definition ID on the entity's own meta
                    // entity.
                    bool isSingle = !item.entity.MetaEntity.Columns[item.r.FieldDefinitionId].ManyReference;

                    List<Guid> existing = new List<Guid>();
                    List<Guid> changes = new List<Guid>();

                    if (isSingle)
                    {
                        Guid newreference = value.FirstOrDefault(); //set only for single references - if any others added to many onlythe single added above in new references will change it to many references
                        // The current reference is read by reflection from the property named by
                        // the column caption.
                        IRSProxyItem existingReference = (IRSProxyItem)TypeHelper.GetProperty(item.entity, item.entity.MetaEntity.Columns[item.r.FieldDefinitionId].Caption);
                        if (existingReference != null)
                        {
                            existing.Add(existingReference.ID);
                        }

                        // If the incoming list is empty, FirstOrDefault gives Guid.Empty, which
                        // still goes into changes and faces the same check as any other ID.
                        changes.Add(newreference);
                    }
                    else
                    {
                        // Example: model holds {A, B}, incoming value is {B, C}; similar is {B},
                        // so existing becomes {A} (to remove) and changes becomes {C} (to add).
                        List<Guid> modelItems = ((RSReferenceCollectionBase)TypeHelper.GetProperty(item.entity, item.entity.MetaEntity.Columns[item.r.FieldDefinitionId].Caption)).Select(x => x.ID).ToList();
                        var similar = modelItems.Intersect(value);
                        existing = modelItems.Except(similar).Select(o => o).ToList();
                        changes = value.Except(similar).Select(o => o).ToList();
                    }

                    foreach (Guid e in existing)
                    {
                        // A removal is recorded only for IDs that are either being created in this
                        // batch or currently exist in DataModel.
                        if (itemsToDelete.Contains(e) || DataModel.GetItem(e) != null)
                        {
                            newReferences.Add(new ChangeBase()
                            {
                                ChangeDate = DateTime.Now,
                                EntityInstanceID = item.r.EntityId,
                                EntityTypeID = item.r.EntityTypeId,
                                FieldID = item.r.FieldDefinitionId,
                                Id = Guid.NewGuid(),
                                ReferenceID = e,
                                Mode = ReferenceChangeMode.Remove,
                                Source = managerID,
                                SourceClientID = managerID,
                                EndPointChange = item.r.referenceEndPoint
                            });
                        }
                    }

                    // Additions use the same rule, so a reference to an unknown entity produces no
                    // change.
                    foreach (Guid n in changes)
                    {
                        if (itemsToDelete.Contains(n) || DataModel.GetItem(n) != null)
                        {
                            newReferences.Add(new ChangeBase()
                            {
                                ChangeDate = DateTime.Now,
                                EntityInstanceID = item.r.EntityId,
                                EntityTypeID = item.r.EntityTypeId,
                                FieldID = item.r.FieldDefinitionId,
                                Id = Guid.NewGuid(),
                                ReferenceID = n,
                                Mode = ReferenceChangeMode.Add,
                                Source = managerID,
                                SourceClientID = managerID,
                                EndPointChange = item.r.referenceEndPoint
                            });
                        }
                    }
                }

                // Stored in build order: the value changes first, then per field the removals
                // before the additions.
                foreach (ChangeBase change in newReferences)
                {
                    this.DataStore.AddNewChangeDataItem(change);
                }
            }
        }

        /// <summary>
        /// Wraps a whole new entity in one change record dated with the entity's CreateDate; only
        /// SourceClientID is set, not Source.
        /// </summary>
        private void AddNewItemToDataStore(RSEntity item, Guid managerID)
        {
            this.DataStore.AddNewChangeDataItem(new ChangeBase()
            {
                Id = System.Guid.NewGuid(),
                ChangeDate = item.CreateDate,
                EntityInstanceID = item.Id,
                EntityTypeID = item.EntityTypeId,
                NewEntity = item,
                SourceClientID = managerID
            });
        }

        /// <summary>
        /// Saves pending new entities and field changes, then clears the saved ones from
        /// _rsentitiesToSaveList and _rsfieldsToSaveList and reports their change IDs to DataStore,
        /// timing both phases.
        /// </summary>
        private void SaveChanges(List<EntityData> newRSEntities, List<FieldData> fieldsToSave)
        {
            Guid DefaultManagerGuid;

            List<Guid> changeIDsThatWereSuccessfull = new List<Guid>();

            DataConverter converter = new DataConverter(this.DataModel.EmptyTypes, new SerializeHelper());
            List<RSEntity> helpItems = converter.UnBoxItemsToList(this.DataModel.GetItems(RSEntityTypes.EntitySaveOverride, true));
            // For each save-override entity, key and component are the first Guid of two fixed
            // fields; a missing field or an empty list gives Guid.Empty. The query is lazy and is
            // re-run for each record at the routing steps.
            var SaveOvveride = helpItems.Select(x => new { key = x.FieldData.Where(y => y.Key == new Guid("CABC956E-29E5-4616-B224-25CCC336FB4D")).Select(y => ((List<Guid>)y.Value.DataValue).FirstOrDefault()).FirstOrDefault(), component = x.FieldData.Where(y => y.Key == new Guid("FDB738ED-247C-4C59-8F3E-DA372E67426F")).Select(y => ((List<Guid>)y.Value.DataValue).FirstOrDefault()).FirstOrDefault() });

            var defaultD = _dataManagers.Where(x => x.ComponentId == RSEntityTypes.RSDefinitionDataManager);
            // Either branch yields the ComponentId of the first non-read-only manager that equals
            // the configured DefaultDataManager, or Guid.Empty if none does.
            if (_dataManagers.Count > 1 && defaultD.Any())
            {
                var helpws = _dataManagers.Where(d => !d.ReadOnlyDataManager()).Select(d => new { id = d.ComponentId, Default = d.ComponentId == _systemManager.GetSystemConfiguration().DefaultDataManager });
                DefaultManagerGuid = helpws.Where(x => x.Default).Select(x => x.id).FirstOrDefault();
            }
            else
            {
                var helpws = _dataManagers.Where(d => !d.ReadOnlyDataManager()).Select(d => new { id = d.ComponentId, Default = d.ComponentId == _systemManager.GetSystemConfiguration().DefaultDataManager });
                DefaultManagerGuid = helpws.Where(x => x.Default).Select(x => x.id).FirstOrDefault();
            }

            // Splits the pending work into definitions, system fields and users, each saved by its
            // own method; whatever is left is routed to a manager below.
            List<EntityData> rsdefinition = newRSEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition || x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList();
            List<FieldData> rsdefinitionfieldsChange = fieldsToSave.Where(x => x.EntityTypeId == RSEntityTypes.RSEntityDefinition || x.EntityTypeId == RSEntityTypes.RSFieldDefinition).ToList();
            List<FieldData> systemfields = fieldsToSave.Where(x => x.EntityTypeId == RSEntityTypes.RSSystemConfiguration || x.EntityTypeId == RSEntityTypes.RSSystemManager || x.EntityTypeId == RSEntityTypes.RSComponent || x.EntityTypeId == RSEntityTypes.RSComponentSetting).ToList();
            List<EntityData> users = newRSEntities.Where(x => x.EntityTypeId == RSEntityTypes.RSUser || x.EntityTypeId == RSEntityTypes.RSUserRole).ToList();
            IEnumerable<FieldData> userfieldchange = fieldsToSave.Where(x => x.FieldDefinitionId == RSEntityTypes.RSUser_DisplayName || x.FieldDefinitionId == RSEntityTypes.RSUser_Password || x.FieldDefinitionId == RSEntityTypes.RSUser_UserName || x.FieldDefinitionId == RSEntityTypes.RSUser_UserRoles || x.FieldDefinitionId == RSEntityTypes.RSUserRole_Name || x.FieldDefinitionId == RSEntityTypes.RSUserRole_RSUsers);
            // System entities are picked by their Source, not by EntityTypeId.
            List<EntityData> sytemEntities = newRSEntities.Where(x => x.Source == RSEntityTypes.RSSystemManager || x.Source == RSEntityTypes.RSComponent || x.Source == RSEntityTypes.RSComponentSetting).ToList();

            // Example: a field of type T gets Source = the component of the first override whose
            // key is T; with no such override it gets DefaultManagerGuid.
            fieldsToSave.Except(rsdefinitionfieldsChange).Except(systemfields).Except(userfieldchange).ToList().ForEach(x => x.Source = SaveOvveride.Where(y => y.key == x.EntityTypeId).FirstOrDefault() != null ? SaveOvveride.Where(y => y.key == x.EntityTypeId).FirstOrDefault().component : DefaultManagerGuid);
            newRSEntities.ToList().Except(sytemEntities).Except(rsdefinition).Except(users).ToList().ForEach(x => x.Source = SaveOvveride.Where(y => y.key == x.EntityTypeId).FirstOrDefault() != null ? SaveOvveride.Where(y => y.key == x.EntityTypeId).FirstOrDefault().component : DefaultManagerGuid);

            DateTime runningTimeStart = RSDateTime.Now;

            // Each Save call returns the change IDs it stored successfully; these decide what is
            // cleared afterwards.
            changeIDsThatWereSuccessfull.AddRange(SaveNewItems(newRSEntities.ToList().Except(sytemEntities).Except(rsdefinition).Except(users).ToList()));

            // Definitions and their field changes are passed DefaultManagerGuid directly, without
            // the override lookup.
            changeIDsThatWereSuccessfull.AddRange(SaveDefinitions(rsdefinition, rsdefinitionfieldsChange, DefaultManagerGuid));

            changeIDsThatWereSuccessfull.AddRange(SaveSystemFields(systemfields));

            changeIDsThatWereSuccessfull.AddRange(SaveUsers(users, userfieldchange));

            // The same remaining field set is offered to every data manager, and the IDs each one
            // reports are all collected.
            foreach (IDataManager dataManager in this._dataManagers)
            {
                changeIDsThatWereSuccessfull.AddRange(SaveFieldChanges(fieldsToSave.Except(rsdefinitionfieldsChange).Except(systemfields).Except(userfieldchange), dataManager));
            }

            // DoSaveTime covers only the save calls; the clock is then restarted for the cleanup
            // phase.
            DoSaveTime = (RSDateTime.Now - runningTimeStart).TotalSeconds;
            runningTimeStart = RSDateTime.Now;

            // Lookups by ChangeGuid; looking up a key that is absent returns an empty sequence, so
            // an ID found in only one lookup adds nothing from the other.
            ILookup<Guid, FieldData> fieldDataLookUp = fieldsToSave.ToLookup(x => x.ChangeGuid);
            ILookup<Guid, EntityData> newEntityDataLookup = newRSEntities.ToLookup(x => x.ChangeGuid);

            List<FieldData> FieldsToRemove = new List<FieldData>();
            List<EntityData> EntitiesToRemove = new List<EntityData>();

            // An ID reported more than once adds its records more than once.
            foreach (Guid changeID in changeIDsThatWereSuccessfull)
            {
                FieldsToRemove.AddRange(fieldDataLookUp[changeID]);
                EntitiesToRemove.AddRange(newEntityDataLookup[changeID]);
            }

            // Only records whose change was reported saved leave the pending lists; the rest stay
            // for a later save.
            this._rsfieldsToSaveList.RemoveEntries(FieldsToRemove);
            this._rsentitiesToSaveList.RemoveEntries(EntitiesToRemove);

            // ReportSaveTime covers the list cleanup and this report.
            this.DataStore.ReportSavedChanges(changeIDsThatWereSuccessfull);
            ReportSaveTime = (RSDateTime.Now - runningTimeStart).TotalSeconds;
        }
    }
}
