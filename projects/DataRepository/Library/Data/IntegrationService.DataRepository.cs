/*
 * Connects data-manager components to the server client's data model and keeps the two in step.
 * InitializeDataRepository picks the components by interface, and assigning the data store
 * subscribes to its events. The store's post-init-load event starts two endless background loops.
 * Change events queue (component, entity) pairs in SaveList whenever an EntitySaveOverride item
 * links the changed entity's type to a data manager. Every ten seconds UpdateWorkerThread pushes
 * each manager's queued entities to it as BaseData, then pulls that manager's data back into the
 * model through UpdateModelWithChanges: all items on the first pass, only changed items
 * afterwards, with FirstCheck marking which pass it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Library.DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;
using Library.Data.Definition;
using Library.Data.Classes.System;
using Library.Data.Classes.Data;
using System.Linq.Expressions;
using System.Threading;
using System.Diagnostics;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using RSEntity = DataRepositoryShared.Data.RSEntity;
using RSField = DataRepositoryShared.Data.RSField;
using SyncDataItem = DataRepositoryShared.Data.SyncDataItem;
using ChangeData = DataRepositoryShared.Data.ChangeData;
using RSMetaEntity = DataRepositoryShared.Syncronization.RSMetaEntity;
using RSMetaField = DataRepositoryShared.Syncronization.RSMetaField;

namespace Library.Data
{
    public class IntegrationService_DataRepository : IDataRepository
    {
        /// <summary>
        /// Filled in InitializeDataRepository; UpdateWorkerThread visits managers in this order,
        /// and SaveChangeBaseItem takes the first manager whose ComponentId matches.
        /// </summary>
        List<IDataManager> DataManagers = new List<IDataManager>();

        private RSEntitySynchronizedList rsentitiesToSaveList = new RSEntitySynchronizedList();
        private RSEntitySynchronizedList rsentitiesToDelete = new RSEntitySynchronizedList();
        private RSFieldSynchronizedList rsfieldsToSaveList = new RSFieldSynchronizedList();

        private DateTime ServerStartupDate = DateTime.Now;
        private Guid ServerModelGuid = Guid.NewGuid();

        /// <summary>
        /// True until UpdateWorkerThread has finished one pass over every manager. It is cleared
        /// after that loop even when some managers threw, because their exceptions are caught
        /// inside the loop.
        /// </summary>
        private bool FirstCheck = true;

        /// <summary>
        /// Shared deserializer used by SetField and UpdateField to turn string values into a
        /// column's data type; ConvertToRSEntities and UpdateWorkerThread create their own
        /// SerializeHelper instead.
        /// </summary>
        private ALNEVIO.RSProduction.Framework.SerializeHelper _serializeHelper = new ALNEVIO.RSProduction.Framework.SerializeHelper();

        List<IPluginManager> PluginManagers = new List<IPluginManager>();

        /// <summary>
        /// Filters Components by interface, so a component implementing several interfaces lands in
        /// several lists. DataStore and UserManager take the first match. Assigning DataStore runs
        /// its setter, which subscribes to the store's events, so Components must hold an
        /// IDataStore or that assignment throws on null.
        /// </summary>
        public void InitializeDataRepository(ISystemManager SystemManager, List<IComponent> Components, long InstallationID)
        {
            DataManagers = (from IComponent x in Components where x is IDataManager select (IDataManager)x).ToList();

            PluginManagers = (from IComponent x in Components where x is IPluginManager select (IPluginManager)x).ToList();
            DataStore = (from IComponent x in Components where x is global::DataRepositoryShared.Syncronization.IDataStore select (global::DataRepositoryShared.Syncronization.IDataStore)x).FirstOrDefault();

            UserManager = (from IComponent x in Components where x is IUserManager select (IUserManager)x).FirstOrDefault();

            this.SystemManager = SystemManager;
            this.InstallationID = InstallationID;
        }

        /// <summary>
        /// Logs package progress as "packet/total", for example "Package recieved 3/10".
        /// </summary>
        private void _DataStore_EntityPackageRecieved(object sender, global::DataRepositoryShared.Syncronization.EntityPackageRecievedEventArgs e)
        {
            Console.WriteLine("Package recieved " + e.PacketNumber.ToString() + "/" + e.NoOfPackets.ToString());
        }
        /// <summary>
        /// Starts the save and update loops once the store's initial load is done, so no pull from
        /// the managers happens before the model is loaded. Each time this event is raised, a new
        /// pair of threads is started.
        /// </summary>
        private void _DataStore_PostInitLoadCompleteEvent(object sender, global::DataRepositoryShared.Syncronization.PostInitLoadCompleteEventArgs e)
        {
            Console.WriteLine("Postinit complete");
            SaveThread = new Thread(SaveThreadFunction);
            SaveThread.Start();
            UpdateThread =  new Thread(UpdateThreadFunction);
            UpdateThread.Start();
        }

        Thread UpdateThread;
        Thread SaveThread;

        /// <summary>
        /// Sleeps five seconds before each call and swallows every exception so the loop never
        /// ends. Threads made with new Thread are foreground by default, so this loop keeps the
        /// process alive.
        /// </summary>
        public void SaveThreadFunction()
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(5000);
                    SaveWorkerThread();
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Same pattern on a ten-second cycle, except that exceptions are written to the console
        /// with stack details before the loop continues.
        /// </summary>
        public void UpdateThreadFunction()
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(10000);
                    Console.WriteLine("Updating datamanagers");
                    UpdateWorkerThread();
                }
                catch (Exception ex)
                {

                    Console.WriteLine(GetExceptionInformation(ex));
                }

            }
        }

        public void SaveWorkerThread()
        {
        }

        /// <summary>
        /// Queue of pending pushes. SaveChangeBaseItem fills it on whatever thread raises the
        /// store's change event, and UpdateWorkerThread reads and trims it on the update thread, so
        /// a thread-safe list is used. SaveChangeBaseItem adds without checking for an existing
        /// pair, so two changes to one entity queue two entries.
        /// </summary>
        private Library.DataRepositoryShared.Syncronization.ThreadsafeGenericList<SaveToComponent> SaveList = new Library.DataRepositoryShared.Syncronization.ThreadsafeGenericList<SaveToComponent>();

        void _DataStore_DefinitionModelResetEvent(object sender, global::DataRepositoryShared.Syncronization.DefinitionModelResetEventArgs e)
        {
        }
        void _DataStore_DataModelResetEvent(object sender, global::DataRepositoryShared.Syncronization.DataModelResetEventArgs e)
        {
        }
        void _DataStore_ChangeRecievedEvent(object sender, global::DataRepositoryShared.Syncronization.ChangeRecievedEventArgs e)
        {
            SaveChangeBaseItem(e.Change);
        }

        /// <summary>
        /// Works out the changed entity's type in three steps: the change's own EntityTypeID, else
        /// the new entity's type, else the type of the model item with that instance ID. If all
        /// three fail, the type stays Guid.Empty. Each EntitySaveOverride item whose EntityType ID
        /// matches and whose Component is set then yields one queue entry for the corresponding
        /// manager. Example: overrides (type X, component C1) and (type X, component C2) with both
        /// managers present queue two entries for a change to an X entity.
        /// </summary>
        private void SaveChangeBaseItem(global::DataRepositoryShared.Syncronization.ChangeBase change)
        {
            List<IRSProxyItem> EntitiesToSave = SystemManager.ServerClient.GetDataModel().GetItems(RSEntityTypes.EntitySaveOverride);

            Guid EntityType = change.EntityTypeID;

            if (EntityType == new Guid() && change.NewEntity != null)
                EntityType = change.NewEntity.EntityTypeId;
            else if (EntityType == new Guid())
            {
                IRSProxyItem entity = SystemManager.ServerClient.GetDataModel().GetItem(change.EntityInstanceID);

                if (entity != null)
                    EntityType = entity.EntityTypeID;

            }


            // dynamic is used because EntityType and Component are read from the proxy items at
            // run time. The filter is materialized with ToList before the loop.
            foreach (dynamic saveTo in EntitiesToSave.Where(x => ((dynamic)x).EntityType != null && ((dynamic)x).EntityType.ID == EntityType && ((dynamic)x).Component != null).ToList<dynamic>())
            {

                // An override pointing at a component that is not one of the data managers is
                // skipped.
                IDataManager manager = DataManagers.FirstOrDefault(x => x.ComponentId == saveTo.Component.ID);

                if (manager != null)
                {
                    SaveToComponent save = new SaveToComponent();
                    save.ComponentID = manager.ComponentId;

                    save.EntityID = change.EntityInstanceID;

                    SaveList.AddItem(save);
                }

            }

        }

        /// <summary>
        /// Merges one manager's data into the model. Only FieldData rows are used: they are grouped
        /// by entity and then by entity type. Within each type, entities that already exist in the
        /// model are updated field by field and saved, and the rest are created with the manager's
        /// IDs. Afterwards, entity and field definitions from changedDefinitions are upserted.
        /// Example: rows e1/f1, e1/f2, e2/f1 of type T with only e1 in the model update e1 with f1
        /// and f2 and create e2 with f1.
        /// </summary>
        private void UpdateModelWithChanges(List<BaseData> changedData, List<BaseDefinition> changedDefinitions)
        {
            // The entity type is read from the first row of each entity's group, so all rows for
            // one entity are expected to carry the same type.
            var converted = (from c in changedData.OfType<FieldData>()
                            group c by c.EntityId into e
                            select new
                            {
                                EntityID = e.FirstOrDefault().EntityId,
                                EntityTypeID = e.FirstOrDefault().EntityTypeId,
                                items = e
                            }).ToList();

            var grouped = (from e in converted
                                 group e by e.EntityTypeID into t
                                 select t).ToList();

  foreach (var group in grouped)
            {

        Guid EntityType = group.FirstOrDefault().EntityTypeID;

                List<IRSProxyItem> existingItems = (List<IRSProxyItem>)SystemManager.ServerClient.GetDataModel().GetItems(EntityType);

        // Inner join on ID: only entities that already have a model item of this type appear here.
        var joined = (from entities in @group

         join modelData in existingItems on entities.EntityID equals modelData.ID

                       select new { entities, modelData }).ToList();


        // Except compares the anonymous objects by property values. Since joined holds the same
        // instances, every matched entity is removed, leaving those with no model item yet.
        var newItems = group.Except(joined.Select(x => x.entities)).ToList();

        foreach (var entity in joined)
        {

            // Fields whose FieldDefinitionId is not a column of the item's meta entity drop out of
            // the join and are not applied.
            var fieldItems = (from f in entity.entities.items
            join d in entity.modelData.MetaEntity.Columns on f.FieldDefinitionId equals d.Key

            select new { field = f, definition = d.Value }).ToList();

                    IRSProxyItem current = entity.modelData;

            foreach (var entities in fieldItems)
            {
                    // A failing field is reported and the loop moves on, so the item is still
                    // saved with the fields that succeeded.
                    try
                    {
                        RSMetaField definition = entities.definition;
                        FieldData field = entities.field;

                        UpdateField(current, definition, field);
                    }
                    catch(Exception ex)
                    {
                        ServerMessage.SendMessage("Update model", "Could not update existing item FieldDefinition: " + (entities.definition?.ToString() != null ? entities.definition.ID.ToString() : "NO TYPE!!! " + ex.Message), InstallationID);
                    }
        }

        // Saved once per existing entity, after all of its fields have been applied.
        SystemManager.ServerClient.GetDataModel().Save(current);

}


                // Each new item is built inside one try block, so any failure skips saving that
                // item and sends a server message instead.
                foreach (var newItem in newItems)
                {

                    try
                    {

                        IRSProxyItem newItemSave = (IRSProxyItem)SystemManager.ServerClient.GetDataModel().CreateNew(EntityType);

                        // Overwrites the generated ID with the manager's ID, so the next pass
                        // finds this item in GetItems and updates it instead of creating it again.
                        newItemSave.ID = newItem.EntityID;

                        IRSProxyItem current = newItemSave;

                        var fieldItems = (from f in newItem.items

                                          join d in current.MetaEntity.Columns on f.FieldDefinitionId equals d.Key

                                          select new { field = f, definition = d.Value }).ToList();


                        foreach (var entities in fieldItems)
                        {
                            RSMetaField definition = entities.definition;
                            FieldData field = entities.field;

                                UpdateField(current, definition, field);

                        }

                        SystemManager.ServerClient.GetDataModel().Save(newItemSave);
                    }
                    catch(Exception ex)
                    {
                        ServerMessage.SendMessage("Update model", "Could not save new item EntityType: " + (newItem.EntityTypeID.ToString() != null ? newItem.EntityTypeID.ToString() : "NO TYPE!!! " + ex.Message), InstallationID);
                    }
                }
}

        // Both definition lists are loaded once, before the definition loops, and searched by ID
        // inside them.
        List<IRSProxyItem> Items = (List<IRSProxyItem>)SystemManager.ServerClient.GetDataModel().GetItems(RSEntityTypes.RSEntityDefinition);
            List<IRSProxyItem> Fields = (List<IRSProxyItem>)SystemManager.ServerClient.GetDataModel().GetItems(RSEntityTypes.RSFieldDefinition);

            // Each entity definition is matched by Id and created with that Id when absent. Its
            // fields are then written through SetField, which silently skips any value it cannot
            // set.
            foreach (EntityDefinition entity in changedDefinitions.OfType<EntityDefinition>())
            {

                IRSProxyItem item = Items.Where(x => x.ID == entity.Id).FirstOrDefault();


                if (item == null)
                {

                    item = (IRSProxyItem)SystemManager.ServerClient.GetDataModel().CreateNew(RSEntityTypes.RSEntityDefinition);
                    item.ID = entity.Id;

                }

                SetField(item, entity.Caption, RSEntityTypes.RSEntityDefinition_Caption);

                SetField(item, entity.IsDimension, RSEntityTypes.RSEntityDefinition_IsDimension);

                SetField(item, entity.IsReadOnly, RSEntityTypes.RSEntityDefinition_IsReadOnly);

                SetField(item, entity.Published, RSEntityTypes.RSEntityDefinition_Published);

                SetSingleReference(item, item.BaseTypeID, RSEntityTypes.RSEntityDefinition_BaseTypeId);

            }


            // Field definitions follow the same find-or-create rule, and each one is saved after
            // its fields and references are set.
            foreach (FieldDefinition field in changedDefinitions.OfType<FieldDefinition>())
            {

                IRSProxyItem item = Fields.Where(x => x.ID == field.Id).FirstOrDefault();




                if (item == null)
                {

                    item = (IRSProxyItem)SystemManager.ServerClient.GetDataModel().CreateNew(RSEntityTypes.RSFieldDefinition);
                    item.ID = field.Id;
                    
                }

                SetField(item, field.AutoGenerateField, RSEntityTypes.RSFieldDefinition_AutoGenerateField);
                SetField(item, field.AutoGenerateFieldEndPoint, RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint);
                SetField(item, field.CalculationQuery, RSEntityTypes.RSFieldDefinition_CalculationQuery);
                SetField(item, field.Caption, RSEntityTypes.RSFieldDefinition_Caption);
                SetField(item, field.Category, RSEntityTypes.RSFieldDefinition_Category);
                SetField(item, field.DefaultValue, RSEntityTypes.RSFieldDefinition_DefaultValue);
                SetField(item, field.Description, RSEntityTypes.RSFieldDefinition_Description);
                SetField(item, field.DestinationCaption, RSEntityTypes.RSFieldDefinition_DestinationCaption);
                SetField(item, field.ExecutionType, RSEntityTypes.RSFieldDefinition_ExecutionType);
                SetField(item, field.GuiEditor, RSEntityTypes.RSFieldDefinition_GuiEditor);
                SetField(item, field.IsAction, RSEntityTypes.RSFieldDefinition_IsAction);
                SetField(item, field.IsCalculatedField, RSEntityTypes.RSFieldDefinition_IsCalculatedField);
                SetField(item, field.IsCaption, RSEntityTypes.RSFieldDefinition_IsCaption);
                SetField(item, field.ManyReference, RSEntityTypes.RSFieldDefinition_IsManyReference);
                SetField(item, field.ManyReferenceEndPoint, RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint);
                SetField(item, field.IsReadOnly, RSEntityTypes.RSFieldDefinition_IsReadOnly);
                SetField(item, field.IsReference, RSEntityTypes.RSFieldDefinition_IsReference);
                SetField(item, field.IsRequired, RSEntityTypes.RSFieldDefinition_IsRequired);
                SetField(item, field.IsUnique, RSEntityTypes.RSFieldDefinition_IsUnique);
                SetField(item, field.IsWorkFlow, RSEntityTypes.RSFieldDefinition_IsWorkFlow);
                SetField(item, field.Order, RSEntityTypes.RSFieldDefinition_Order);
                SetField(item, field.Published, RSEntityTypes.RSFieldDefinition_Published);
                SetField(item, field.EndPointId, RSEntityTypes.RSFieldDefinition_EndpointId);
               
                // Data type and owning entity type are stored as references to model items, not as
                // raw Guids.
                SetSingleReference(item, field.DataTypeId, RSEntityTypes.RSFieldDefinition_DataTypeId);
                SetSingleReference(item, field.EntityTypeId, RSEntityTypes.RSFieldDefinition_EntityTypeId);

                SystemManager.ServerClient.GetDataModel().Save(item);

            }

        }

        /// <summary>
        /// Guid.Empty means "no reference" and leaves the property untouched. Otherwise the target
        /// is looked up by ID across all types and assigned to the property named by the column
        /// caption. If no item is found, or the assignment throws, the property keeps its current
        /// value.
        /// </summary>
        private void SetSingleReference(IRSProxyItem current, Guid reference, Guid fieldID)
        {
            if (reference != Guid.Empty)
            {
            IRSProxyItem value = SystemManager.ServerClient.GetDataModel().GetItem(Guid.Empty, reference);

                if (value != null)
                {

                    try
                    {
                        TypeHelper.SetProperty(current, current.MetaEntity.Columns[fieldID].Caption, value);
                    }
                    catch (Exception)
                    {
                    }
                }

            }


        }

        /// <summary>
        /// The value is turned into a string and deserialized into the column's data type before
        /// assignment. For example, a bool true becomes "True" first. A null value throws at
        /// ToString, which is caught, so the field keeps its current value.
        /// </summary>
        private void SetField(IRSProxyItem current, dynamic value, Guid fieldID)
        {

            try
            {
                TypeHelper.SetProperty(current, current.MetaEntity.Columns[fieldID].Caption, _serializeHelper.DeserializeObject(current.MetaEntity.Columns[fieldID].DataType, value.ToString()));
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Handles three cases. A many-reference adds each referenced item that is not already in
        /// the collection. A single reference assigns the item for the first ID. Any other field
        /// deserializes the value's string form. Collections only grow here: IDs missing from the
        /// new value are not removed.
        /// </summary>
        private void UpdateField(IRSProxyItem modelData, RSMetaField definition, FieldData field)
        {
            try
            {
                if (definition.IsReference)
                {
                    if (definition.ManyReference)
                    {
                        RSReferenceCollectionBase WriteBackObject = (RSReferenceCollectionBase)TypeHelper.GetProperty(modelData, definition.Caption);

                        // Reference values must be a List<Guid>; any other type fails this cast,
                        // and the outer catch abandons the field.
                        foreach (Guid childItemRef in (List < Guid >) field.DataValue)
                        {
                            dynamic item = SystemManager.ServerClient.GetDataModel().GetItem(Guid.Empty, childItemRef);

                            if (item != null)
                            {
                                if (WriteBackObject.Contains(item) == false)
                                    WriteBackObject.Add(item);

                            }
                        }
                    }
                    else
                    {

                        // An empty list yields Guid.Empty. The property is only assigned when the
                        // lookup returns an item, so an empty reference leaves the current value
                        // in place.
                        Guid ChildRef = ((List<Guid>)field.DataValue).FirstOrDefault();

                        try
                        {
                            dynamic item = SystemManager.ServerClient.GetDataModel().GetItem(Guid.Empty, ChildRef);

                            if (item != null)
                            {
                                TypeHelper.SetProperty(modelData, definition.Caption, item);
                            }

                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                else
                {
                    try
                    {
                        TypeHelper.SetProperty(modelData, definition.Caption, _serializeHelper.DeserializeObject(definition.DataType, field.DataValue.ToString()));
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a new empty InitialLoadItem whatever skipNumber is.
        /// </summary>
        public Library.Data.Classes.Data.InitialLoadItem Load(int skipNumber)
        {
            return new InitialLoadItem();
        }

        IUserManager UserManager;
        /// <summary>
        /// Finds the first user whose AccountName equals userName exactly (ordinal,
        /// case-sensitive). It returns Guid.Empty when there is none and otherwise returns
        /// UserManager's result for that user. Exceptions, including a null UserManager, reach the
        /// caller.
        /// </summary>
        public Guid AuthenticateUser(string userName, string password)
        {
            try
            {

                User user = UserManager.GetUsers().Where(x => x.AccountName == userName).FirstOrDefault();

                if (user == null) return new Guid();

                return UserManager.AuthenticateUser(user, password);

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns true without doing anything else.
        /// </summary>
        public bool ResetInstallation()
        {
            return true;

        }

        /// <summary>
        /// Returns a new empty SyncDataItem; none of the arguments are read.
        /// </summary>
        public SyncDataItem SyncData(Guid ServerModelGuid, long LastChangeNumber, List<RSEntity> newItems, List<ChangeData> changes)
        {
            try
            {

                return new SyncDataItem();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Converts each proxy item independently. Items whose conversion throws are left out, so
        /// the result can be shorter than the input and positions need not line up.
        /// </summary>
        public List<RSEntity> ConvertToRSEntities(List<IRSProxyItem> proxyItems)
        {
            List<RSEntity> retItems = new List<RSEntity>();
            SerializeHelper _serializeHelper = new SerializeHelper();
            foreach (IRSProxyItem item in proxyItems)
            {
                try
                {
                    RSEntity newItem = ConvertToRSEntity(_serializeHelper, item);

                    retItems.Add(newItem);
                }
                catch
                {
                   
                }

            }
            return retItems;
        }

        /// <summary>
        /// Builds an RSEntity with a fresh creation time and Disabled false, plus one RSField per
        /// meta-entity column keyed by the column ID. Non-calculated references become a list of
        /// IDs, and other non-calculated values are serialized. Calculated columns still get an
        /// RSField, but with no DataValue set. Example: a many-reference column holding items A and
        /// B gives DataValue [A.ID, B.ID].
        /// </summary>
        static private RSEntity ConvertToRSEntity(SerializeHelper _serializeHelper, IRSProxyItem item)
        {
            RSEntity newItem = new RSEntity();
            newItem.BaseTypeId = item.MetaEntity.BaseTypeID;
            newItem.CreateDate = RSDateTime.Now;
            newItem.Disabled = false;

            newItem.EntityTypeId = item.EntityTypeID;
            

            newItem.Id = item.ID;
      
            
            newItem.Source = item.DataSource;

            newItem.FieldData = new Dictionary<Guid, RSField>();

            foreach (var itemprop in item.MetaEntity.Columns)
            {


                RSField data = new RSField();
                data.FieldDefinitionId = itemprop.Key;

                if (itemprop.Value.IsReference && !itemprop.Value.IsCalculated)
                {
                    List<Guid> ids = new List<Guid>();

                    if (itemprop.Value.ManyReference)
                    {
                        // Properties are read by the column caption with illegal characters
                        // removed, which is how the property names are matched here.
                        RSReferenceCollectionBase references = (RSReferenceCollectionBase)TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(itemprop.Value.Caption));
                        if (references != null)
                        {
                            ids = new List<Guid>(references.Select(x => x.ID).ToList());
                        }

                    }
                    else
                    {
                        // A single reference yields a list of zero or one ID, so single and many
                        // references share the same List<Guid> shape that UpdateField reads back.
                        IRSProxyItem reference = (IRSProxyItem)TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(itemprop.Value.Caption));
                        if (reference != null)
                        {
                            ids.Add(reference.ID);
                        }

                    }

                    data.DataValue = ids;

                }
                else if (!itemprop.Value.IsCalculated)
                {
                    var itemvalue = TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(itemprop.Value.Caption));

                    data.DataValue = _serializeHelper.SerializeObject(itemvalue);
                }




                newItem.FieldData.Add(data.FieldDefinitionId, data);
            }
            return newItem;
        }


        /// <summary>
        /// Converts an RSEntity into an entity item followed by one field item per field value
        /// </summary>
        private List<BaseData> ConvertToBaseData(RSEntity converted, RSMetaEntity Definition)
        {
            List<BaseData> retItem = new List<BaseData>();

            retItem.Add((BaseData)new EntityData()
            {
                Disabled = converted.Disabled,
                EntityTypeId = converted.EntityTypeId,
                Id = converted.Id,
                Source = converted.Source,
            });



            // Every key in FieldData must exist in Definition.Columns, or the indexer throws. The
            // referenceEndPoint flag is the inverse of the column's IsBaseReference.
            retItem.AddRange(converted.FieldData.Select(x => new FieldData() { DataValue = x.Value.DataValue, EntityId = converted.Id, EntityTypeId = converted.EntityTypeId, FieldDefinitionId = x.Key, DataType = Definition.Columns[x.Key].DataType,referenceEndPoint = !Definition.Columns[x.Key].IsBaseReference }));

            return retItem;
        }

        /// <summary>
        /// For each available component, emits caption, description and settings-reference
        /// FieldData rows, followed by the component's EntityData. The settings reference holds the
        /// IDs of the configured settings whose ComponentID matches that component.
        /// </summary>
        private List<BaseData> GetComponentsRSEntity()
        {
            List<IComponent> components = SystemManager.GetAvailableComponents();
            Library.Data.Classes.System.SystemConfiguration config = SystemManager.GetSystemConfiguration();

            List<BaseData> retItem = new List<BaseData>();

            foreach (IComponent component in components)
            {
                EntityData item= new EntityData();
                item.EntityTypeId = ResolveEntityType(component);
                item.Id = component.ComponentId;
                item.Source = RSEntityTypes.RSSystemManager;

                retItem.Add(new FieldData() { FieldDefinitionId = RSEntityTypes.RSComponent_ComponentCaptionField, DataValue = component.ComponentCaption, Source = RSEntityTypes.RSSystemManager, EntityId = item.Id, EntityTypeId = item.EntityTypeId });
                retItem.Add(new FieldData() { FieldDefinitionId = RSEntityTypes.RSComponent_ComponentDescriptionField, DataValue = component.ComponentDescription, Source = RSEntityTypes.RSSystemManager, EntityId = item.Id, EntityTypeId = item.EntityTypeId });
                retItem.Add(new FieldData() { FieldDefinitionId = RSEntityTypes.RSComponent_ComponentSettingsReference, DataValue = config.ComponentSettings.Where(x => x.ComponentID == component.ComponentId).Select(x => x.Id).ToList(), Source = RSEntityTypes.RSSystemManager, EntityId = item.Id, EntityTypeId = item.EntityTypeId });


                retItem.Add(item);
            }
            return retItem;

        }

        /// <summary>
        /// Uses the same shape as GetComponentsRSEntity: name and value FieldData rows per setting
        /// in the local list, followed by the setting's EntityData.
        /// </summary>
        private List<BaseData> GetComponentSettingRSEntity()
        {
            List<ComponentSetting> settings = new List<ComponentSetting>();

            List<BaseData> retItem = new List<BaseData>();

            foreach (ComponentSetting setting in settings)
            {
                EntityData item = new EntityData();
                item.EntityTypeId = RSEntityTypes.RSComponentSetting;
                item.Id = setting.Id;
                item.Source = RSEntityTypes.RSSystemManager;

                retItem.Add(new FieldData() { FieldDefinitionId = RSEntityTypes.RSComponentSetting_SettingName, DataValue = setting.SettingName, Source = RSEntityTypes.RSSystemManager, EntityId = item.Id, EntityTypeId = item.EntityTypeId });
                retItem.Add(new FieldData() { FieldDefinitionId = RSEntityTypes.RSComponentSetting_SettingValue, DataValue = setting.Value, Source = RSEntityTypes.RSSystemManager, EntityId = item.Id, EntityTypeId = item.EntityTypeId });

                retItem.Add(item);
            }
            return retItem;



        }



        /// <summary>
        /// Checks the interfaces in a fixed order and returns the first match. For example, a
        /// component that is both IPluginManager and IDataManager maps to RSPluginManager.
        /// Components matching none fall back to RSComponent.
        /// </summary>
        private Guid ResolveEntityType(object component)
        {
            if (component is IPluginManager)
                return RSEntityTypes.RSPluginManager;
            if (component is IDataManager)
                return RSEntityTypes.RSDataManager;
            if (component is IUserManager)
                return RSEntityTypes.RSUserManager;
            if (component is ICache)
                return RSEntityTypes.RSCacheManager;


            return RSEntityTypes.RSComponent;
        }


        ISystemManager SystemManager;
        long InstallationID;

        global::DataRepositoryShared.Syncronization.IDataStore _DataStore;

        /// <summary>
        /// The setter adds handlers with += on every assignment, so assigning the same store twice
        /// makes each event run its handler twice. Assigning null throws at the first subscription.
        /// </summary>
        public global::DataRepositoryShared.Syncronization.IDataStore DataStore
        {
            get { return _DataStore; }
            set
            {
                _DataStore = value;

                _DataStore.ChangeRecievedEvent += _DataStore_ChangeRecievedEvent;
                _DataStore.PostInitLoadCompleteEvent += _DataStore_PostInitLoadCompleteEvent;
                _DataStore.DataModelResetEvent += _DataStore_DataModelResetEvent;
                _DataStore.DefinitionModelResetEvent += _DataStore_DefinitionModelResetEvent;
                _DataStore.EntityPackageRecievedEvent += _DataStore_EntityPackageRecieved;

            }
        }

        /// <summary>
        /// For each manager, pushes then pulls. The push takes that manager's entries from a
        /// SaveList snapshot, reloads each entity from the model, converts it to RSEntity and then
        /// to BaseData, and sends it. The pull merges either all of the manager's data or just its
        /// changes into the model. A failing manager is logged and the loop continues with the next
        /// one.
        /// </summary>
        public void UpdateWorkerThread()
        {
            foreach (IDataManager manager in DataManagers)
            {
                try
                {
                    Console.WriteLine("Getting data from " + manager.ComponentCaption);

                    List<SaveToComponent> TagItems = SaveList.GetList().Where(x => x.ComponentID == manager.ComponentId).ToList();

                    List<BaseData> savedata = new List<BaseData>();


                    SerializeHelper serializeHelper = new SerializeHelper();

                    foreach (SaveToComponent save in TagItems)
                    {
                        // Entries whose entity is no longer in the model add nothing here. If all
                        // of a manager's entries are missing, savedata stays empty and they remain
                        // queued for later passes.
                        dynamic current = SystemManager.ServerClient.GetDataModel().GetItem(Guid.Empty, save.EntityID);

                        if (current != null)
                        {
                            savedata.AddRange(ConvertToBaseData(ConvertToRSEntity(serializeHelper, current), current.MetaEntity));
                        }
                    }

                    if (savedata.Count> 0)
                    { 
                    manager.SaveDataItems(savedata);

                    // Entries are removed only after SaveDataItems returns, so a throwing manager
                    // gets the same entries again on the next pass. Entries queued after the
                    // snapshot are not in TagItems and stay in the list.
                    SaveList.RemoveItems(TagItems);

                    }

                    if (FirstCheck == true)
                    {
                        Console.WriteLine("Firstupdate from " + manager.ComponentCaption);

                        // On the first pass, each manager's whole data set is merged, so model
                        // items are created for everything the manager holds.
                        UpdateModelWithChanges(manager.GetAllDataItems(),new List<BaseDefinition>());
                    }
                    else
                    {

                        Console.WriteLine("Get changes from " + manager.ComponentCaption);

                        List<BaseData> changedData = manager.GetChangedDataItems(new List<RSEntity>());

                        UpdateModelWithChanges(changedData, new List<BaseDefinition>());
                        Console.WriteLine("Done " + manager.ComponentCaption);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(GetExceptionInformation(ex));
                }

            }

            FirstCheck = false;
        }

        /// <summary>
        /// Formats the thread name, the exception's full stack trace and then at most 20 individual
        /// frames. Each frame is indented by its index, so frames 0, 1 and 2 get 0, 1 and 2 leading
        /// spaces.
        /// </summary>
        private string GetExceptionInformation(Exception ex)
        {
            const int MAXSTACKLENGTH = 20;
            StackTrace stackTrace = new StackTrace(ex);
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("Thread name: {0}\n", Thread.CurrentThread.Name));
            sb.Append("Stack trace:\n");
            sb.Append(stackTrace.ToString());
            sb.Append("Individual stack frames:\n");
            int frameNum = (stackTrace.FrameCount < MAXSTACKLENGTH ? stackTrace.FrameCount : MAXSTACKLENGTH);
            for (int i = 0; i < frameNum; i++)
            {
                sb.Append("".PadLeft(i, ' '));
                sb.Append(stackTrace.GetFrame(i).ToString());
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a new instance with empty state; nothing is copied, so it needs
        /// InitializeDataRepository before use.
        /// </summary>
        public IDataRepository Clone()
        {
            return new IntegrationService_DataRepository();
        }

        /// <summary>
        /// Delegates to the data store, so DataStore must have been assigned first.
        /// </summary>
        public List<RSMetaEntity> LoadDefinition()
        {
            return DataStore.GetCurrentDefinitions();
        }

        public long GetInstallationID()
        {
            return InstallationID;
        }
        /// <summary>
        /// Pairs a data manager's component ID with the ID of a model entity that is waiting to be
        /// pushed to that manager.
        /// </summary>
        private class SaveToComponent
        {
            public Guid ComponentID { get; set; }
            public Guid EntityID { get; set; }
        }
    }
}
