/*
 * Keeps an in-memory store of proxy items and routes their creation, import, saving, removal and
 * sync merging. Loaded items are indexed twice, by ID in a dictionary and by entity type in a
 * search tree, and both indexes are changed together under one reader-writer lock. Adds and
 * removes notify listeners only after that lock is released: a message goes through the UI
 * dispatcher helper and the report model cache is updated. Creating and saving items is handed to
 * the DataManager resolved from the Unity container, so the container constructor must be used for
 * those members to work. XML imports resolve raw entities into proxies and then either merge them
 * into loaded items with the same ID or save them as new.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Collections;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Collections;
using Library.DataProxy.Model;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared.Xml;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// Holds loaded items and forwards persistence to the DataManager. Members that reach the
    /// container rely on the IUnityContainer constructor, because the parameterless one leaves
    /// every service field null.
    /// </summary>
    public class DataModel : IDataModel
    {
        #region variables
        /// <summary>
        /// Primary index from item ID to item. Every add and remove updates it together with _tree
        /// under the write lock, and every read takes the read lock.
        /// </summary>
        private Dictionary<Guid, IRSProxyItem> _itemCol = new Dictionary<Guid, IRSProxyItem>();

        /// <summary>
        /// Maps a type key to its child type keys, stored as Guid strings. Nothing in this class
        /// assigns it, and GetItems consults it only when it is non-null.
        /// </summary>
        public Tree<string> _typeHierarchy;

        /// <summary>
        /// Secondary index of the same items grouped by entity type. Removal looks an item up by
        /// its EntityTypeID and ID, so an item's type must stay the same while it is stored.
        /// </summary>
        private SearchTree _tree;

        private IUnityContainer _container;
        private IReportModelCache _reportModel;
        private DataPackagingService _dataPackagingService;


        /// <summary>
        /// Guards _itemCol and _tree. Methods release it before calling into other members that
        /// take it again, and before sending notifications.
        /// </summary>
        private ReaderWriterLockSlim _locker = new ReaderWriterLockSlim();
        private IDataExtractor _dataExtractor;

        /* Thread safe change list */
        private ThreadsafeChangeBaseList changes = new ThreadsafeChangeBaseList();

        private IEventDispatcher _eventDispatcher;
        private IDispatcherHelper _dispatcherHelper;
        private IMessenger _messenger;
        private ILog _log;

        #endregion

        public Tree<string> TypeHierarchy
        {
            get { return _typeHierarchy; }
        }

        public IReportModelCache ReportModel
        {
            get
            {
                return _reportModel;
            }

            set
            {
                _reportModel = value;
            }
        }

        public DataPackagingService DataPackagingService
        {
            get
            {
                return _dataPackagingService;
            }

            set
            {
                _dataPackagingService = value;
            }
        }

        #region constructors
        public DataModel()
        {
            _tree = new SearchTree();
        }

        /// <summary>
        /// Resolves the dispatcher, messenger and log in that order. The report cache needs the log
        /// and the container, and the packaging service needs the cache and this model, so the
        /// three are built in this order.
        /// </summary>
        public DataModel(IUnityContainer container)
            : this()
        {
            _container = container;
            _eventDispatcher = _container.Resolve<IEventDispatcher>();
            _dispatcherHelper = _container.Resolve<IDispatcherHelper>();
            _messenger = _container.Resolve<IMessenger>();

            _log = _container.Resolve<ILog>();

            _reportModel = new ReportModelCache(_log, _container);

            _dataPackagingService = new DataPackagingService(_reportModel, this, _log);
        }

        #endregion constructors


        #region RemasterMethods

        /// <summary>
        /// Checks the index of loaded items, not the entity definitions, so it gives the same
        /// answer as ContainsItem(Guid).
        /// </summary>
        public bool ContainsDefinition(Guid id)
        {
            return GetItem(id) != null;
        }

        /// <summary>
        /// Gets the entity definitions of the DataManager
        /// </summary>
        public Dictionary<Guid, RSMetaEntity> EmptyTypes
        {
            // Returns null when no DataManager is registered. Otherwise it returns the
            // DataManager's definition dictionary itself, keyed by entity type ID.
            get
            {
                if (_container.IsRegistered<DataManager>())
                {
                    return _container.Resolve<DataManager>().EntityDefinitions;
                }
                return null;
            }
        }
        #endregion RemasterMethods

        /// <summary>
        /// Builds a full type name by appending the field's DataType text to the ProxyTypes
        /// namespace, resolves it to a Type, and creates an RSReferenceCollection closed over that
        /// type. For example, a DataType named Pump gives RSReferenceCollection of the resolved
        /// ProxyTypes.Pump type.
        /// </summary>
        public RSReferenceCollectionBase CreateManyCollection(RSMetaField field)
        {
            Type resolveType =
                _container.Resolve<ITypeResolver>().Resolve("ALNEVIO.RSProduction.Framework.Data.ProxyTypes." + field.DataType.ToString());

            return (RSReferenceCollectionBase)Activator.CreateInstance(typeof(RSReferenceCollection<>).MakeGenericType(resolveType));
        }

        /// <summary>
        /// Retrieves an item by its id.
        /// </summary>
        /// <param name="id">Id of the item.</param>
        /// <returns>Item with specified id.</returns>
        /// <remarks>
        /// </remarks>
        public IRSProxyItem GetItem(Guid id)
        {
            // Guid.Empty is passed as the type because the lookup below decides by id alone.
            return GetItem(Guid.Empty, id);
        }

        /// <summary>
        /// Gets an item by its id and type.
        /// </summary>
        /// <param name="type">Type of the item.</param>
        /// <param name="id">Id of the item.</param>
        /// <param name="inherit">Whether or not to inherit the type.</param>
        /// <returns>The item with the specified id and type.</returns>
        /// <remarks></remarks>
        public IRSProxyItem GetItem(Guid type, Guid id, bool inherit = false)
        {
            // Only the id decides the result. The type and inherit arguments do not take part in
            // the lookup, and an unknown id gives null.
            _locker.EnterReadLock();
            try {
                if (_itemCol.ContainsKey(id)) {
                        return _itemCol[id];
                }
                return null;
            } finally {
                _locker.ExitReadLock();
            }
        }

        /// <summary>
        /// Creates a new instance of an item of a specified type.
        /// </summary>
        /// <param name="type">Type to create.</param>
        /// <returns>New item of the specified type.</returns>
        /// <remarks></remarks>
        public IRSProxyItem CreateNew(Guid type)
        {
            // Returns null when no DataManager is registered. A public method named OnCreate is
            // looked up by reflection and called through dynamic, so items without it are returned
            // as the DataManager built them.
            if (_container.IsRegistered<DataManager>()) {
                var entity = _container.Resolve<DataManager>().CreateEmptyInstance(type);

                if (entity.GetType().GetMethod("OnCreate") != null) {
                    ((dynamic)entity).OnCreate();
                }

                return entity;
            }
            return null;
        }

        /// <summary>
        /// Creates a new instance of an item of a specified type.
        /// </summary>
        /// <param name="type">Type to create.</param>
        /// <param name="script">Id of the create script.</param>
        /// <returns>New item of the specified type.</returns>
        /// <remarks></remarks>
        public IRSProxyItem CreateNew(Guid type, Guid script)
        {
            // The new item gets the script ID in CreateScript before it is returned. The item is
            // not saved or added here.
            var item = CreateNew(type);

            item.CreateScript = script;

            return item;
        }










        /// <summary>
        /// Walks the base-type chain and appends each BaseTypeID to Types. It stops when a
        /// definition is its own base or when no definition has that base ID. Example: C's base is
        /// B, B's base is A, and A's base is A; starting at C adds B and then A.
        /// </summary>
        private void GetBaseTypes(List<IRSProxyItem> EntityDefinitions, IRSProxyItem definition, List<Guid> Types)
        {
            if (definition.EntityTypeID != definition.BaseTypeID) {
                var item = EntityDefinitions.Where(x => x.EntityTypeID == definition.BaseTypeID).FirstOrDefault();
                if (item != null) {
                    Types.Add(definition.BaseTypeID);
                    GetBaseTypes(EntityDefinitions, item, Types);
                }
            }
        }







        /// <summary>
        /// Imports one or many entities from an XML file.
        /// </summary>
        /// <param name="xmlData">XML data to import.</param>
        /// <returns>True if the import succeeded, otherwise false.</returns>
        /// <remarks></remarks>
        public bool ImportEntitiesFromXML(string xmlData, IEnumerable<IRSProxyItem> parts = null)
        {
            // Any exception is logged and turned into false. Items already saved before the
            // failure stay saved.
            try
            {
                // Resolving and merging use the same parts, so new proxies get the parts during
                // resolution and existing items get them during the merge.
                var newEntities = this.ResolveEntitiesFromXML(xmlData, parts);
                this.ImportEntities(parts, newEntities);
                return true;
            }
            catch (Exception e)
            {
                _log.UnhandledException(e, "ImportEntitiesFromXML");
            }

            return false;
        }

        /// <summary>
        /// Each proxy whose ID is already loaded is copied onto the loaded item, and that item is
        /// saved. Any other proxy is saved as it stands.
        /// </summary>
        public void ImportEntities(IEnumerable<IRSProxyItem> parts, List<IRSProxyItem> proxies)
        {
            foreach (var item in proxies)
            {
                var i = this.GetItem(item.ID);

                if (i != null) {

                   
                    // An exception thrown while copying is swallowed, so the loaded item is still
                    // saved with whatever was copied before the failure.
                    try
                    {
                        // Every non-calculated column except Parts is copied. The property name is
                        // the column caption with RemoveIllegalChars applied.
                        foreach (var prop in i.MetaEntity.Columns.Values) {

                            if (prop.Caption != "Parts" && !prop.IsCalculated) {
                                var colName = prop.Caption.RemoveIllegalChars();

                                dynamic property = item.GetProperty(colName);

                                if (prop.IsReference && prop.ManyReference && property != null) {
                                    var models = property as IEnumerable<IRSProxyItem>;

                                    // make sure the add happens when the reference is referenced...
                                    dynamic cont = i.GetProperty(colName);

                                    // Incoming referenced items are added to the loaded item's own
                                    // collection through its Add, so existing entries are kept
                                    // rather than replaced.
                                    foreach (var model in models) {
                                        cont.Add(model);
                                    }
                                } else {
                                    // All other columns are overwritten, null values included.
                                    TypeHelper.SetProperty(i, colName, property);
                                }
                            }

                        }

                        // Each part is added only if the item's Parts collection does not already
                        // contain it, so repeated imports do not duplicate parts.
                        foreach (var part in parts)
                        {
                            if (((dynamic)i).Parts.Contains(part) == false)
                            {
                                ((dynamic)i).Parts.Add(part);
                            }
                        }


                    }
                    catch
                    {

                     
                    }

                    

                    this.Save(i);
                }
                else
                {
                    this.Save(item);
                }

                
            }
        }

        public List<IRSProxyItem> ResolveEntitiesFromXML(string xmlData, IEnumerable<IRSProxyItem> parts = null)
        {
            var serializer = new XmlSerializer();
            // Entities come back in raw form, keyed by EntityTypeId, before any proxy exists.
            var newEntities = serializer.DataFromXml(xmlData);

            var allDictionaryItems =
                _container.Resolve<DataManager>().EntityDefinitions;

            var confirmedEntities = new List<RSEntity>();
            foreach (var b in newEntities)
            {
                // Entities whose type has no definition are dropped without a log entry.
                if (allDictionaryItems.ContainsKey(b.EntityTypeId))
                {
                    // Missing fields are filled in before proxies are built, so every defined
                    // column has a field during initialization.
                    AddMissingFields(allDictionaryItems, b);
                    confirmedEntities.Add(b);
                }
            }

            // Proxies are created first and then initialized from the same confirmed entity list.
            IEnumerable<IRSProxyItem> rsNewProxyEntities =
                _container.Resolve<DataManager>().CreateProxyInstances(confirmedEntities);
            _container.Resolve<DataManager>()
                .InitializePreInitProxyInstances(rsNewProxyEntities, confirmedEntities);

            foreach (var v in rsNewProxyEntities)
            {
                // Parts are added only when a non-empty sequence is given. Every resolved proxy is
                // then flagged IsNew, whether or not an item with its ID is already loaded.
                if (parts != null && parts.Count() > 0)
                {
                    foreach (var p in parts)
                    {
                        ((dynamic)v).Parts.Add(p);
                    }
                }

                v.IsNew = true;
            }

            return rsNewProxyEntities.ToList();
        }

        /// <summary>
        /// Adds a field for each defined column the entity lacks and leaves existing fields
        /// untouched. The type key must be present, which the caller checks first. Example: the
        /// definition has a single reference A and a many reference B, and the entity has only A; B
        /// is added with an empty Guid list.
        /// </summary>
        private static void AddMissingFields(Dictionary<Guid, RSMetaEntity> MetaEntities, RSEntity entity)
        {
            foreach (var f in MetaEntities[entity.EntityTypeId].Columns)
            {
                if (!entity.FieldData.ContainsKey(f.Key))
                {
                    var entityField =
                        new RSField
                        {
                            FieldDefinitionId = f.Key,
                            IsReference = f.Value.IsReference,
                            DataValue = ((f.Value.IsReference) && (f.Value.ManyReference)) ? new List<Guid>() : "",
                        };
                    entity.FieldData.Add(f.Key, entityField);
                }
            }
        }



        /// <summary>
        /// Inserts copies of the entities of one type. Each copy gets a fresh ID and its caption
        /// fields get a suffix, so the copies never collide with the source items. Any failure is
        /// logged and gives false, and proxies already saved stay saved.
        /// </summary>
        public bool InsertEntitiesFromXML(string xmlData, Guid entityType)
        {
            try {


                var dataManager = _container.Resolve<DataManager>();
                var metaEntities = dataManager.EntityDefinitions;

                var serializer = new XmlSerializer();
                // Entities of any other type in the XML are ignored.
                var newEntities =
                        serializer.DataFromXml(xmlData).Where(e => e.EntityTypeId == entityType).ToList();

                foreach (var e in newEntities) {
                    e.Id = Guid.NewGuid();

                    foreach (var f in e.FieldData.Values) {
                        // This lookup throws if the type or field is not defined, and the outer
                        // catch handles it.
                        var m = metaEntities[e.EntityTypeId].Columns[f.FieldDefinitionId];
                        if (m.IsCaption) {
                            // The null-conditional yields null for a missing value, and
                            // concatenating null with a string gives just the suffix. So "Pump"
                            // becomes "Pump - copy" and null becomes " - copy".
                            f.DataValue = f.DataValue?.ToString() + " - copy";
                        }
                    }
                }

                var newProxies = dataManager.CreateProxyInstances(newEntities);
                dataManager.InitializePreInitProxyInstances(newProxies, newEntities);

                // Copies are saved one at a time after being flagged IsNew. They are not added to
                // the local indexes here.
                foreach (var proxy in newProxies) {
                    proxy.IsNew = true;
                    Save(proxy);
                }

                return true;
            } catch (Exception e) {
                _log.UnhandledException(e, "InsertEntitiesFromXML");
            }
            return false;
        }


        /// <summary>
        /// Saves an entity.
        /// </summary>
        /// <param name="item">Item to save.</param>
        /// <remarks></remarks>
        public void Save(IRSProxyItem item)
        {
            // The DataManager is resolved on every call rather than cached.
            var dataMgr = _container.Resolve<DataManager>();
            dataMgr.Save(item);
        }

        /// <summary>
        /// Saves a collection of entities.
        /// </summary>
        /// <param name="items"></param>
        public void Save(IEnumerable<IRSProxyItem> items)
        {
            var dataManager = _container.Resolve<DataManager>();
            dataManager.Save(items);
        }

        public void AddItem(IRSProxyItem item)
        {
            InternalAddItem(item);
        }

        /// <summary>
        /// An item whose ID is already indexed is not indexed again. The notification block runs
        /// outside the lock and checks only Initialized, so adding an initialized duplicate still
        /// sends ModelItemAdded and updates the report cache.
        /// </summary>
        private void InternalAddItem(IRSProxyItem item)
        {
            _locker.EnterWriteLock();
            try
            {
                if (!_itemCol.ContainsKey(item.ID))
                {
                    _itemCol.Add(item.ID, item); // Dictionary
                    _tree.Add(item); // Tree
                }
            }
            finally
            {
                _locker.ExitWriteLock();
            }

            // Uninitialized items are indexed silently, with no message and no report entry.
            if (item.Initialized) {
                this.SendModelChangedMessage<ModelItemAdded>(item);
                ReportModel.AddItem(item);
            }
        }

        /// <summary>
        /// The item is indexed and notified first, then ItemSyncedEvent and ItemAddedSyncedEvent
        /// are raised in that order.
        /// </summary>
        public void MergeNewItem(IRSProxyItem item)
        {
            InternalAddItem(item);

            _eventDispatcher.RaiseEvent(new ItemSyncedEvent { Item = item });
            _eventDispatcher.RaiseEvent(new ItemAddedSyncedEvent { Item = item });
        }

        /// <summary>
        /// The item is disabled first. Then every non-calculated reference is collected as a
        /// clearing action, so the scan of GetReferences finishes before any reference changes.
        /// </summary>
        public void RemoveItemFromModel(IRSProxyItem item) {
            item.Disabled = true;

            List<Action> toBeRemoved = new List<Action>();

            if (item.MetaEntity != null) {
                foreach (var f in item.GetReferences()) {
                    if (f.IsCalculated == false) {
                        if (f.IsManyReference) {
                            var list = item.GetProperty(f.PropertyName);

                            if (list != null && list is RSReferenceCollectionBase) {
                                toBeRemoved.Add(() => {
                                    var refList = list as RSReferenceCollectionBase;
                                    // A snapshot is iterated because Remove changes the
                                    // collection. Each entry is removed separately, so one failure
                                    // is logged and the rest still go.
                                    foreach (var prop in refList.ToList()) {
                                        try {
                                            refList.Remove(prop);
                                        } catch (Exception ex) {
                                            _log.Error("Unable to delete item in reference collection", ex, "RemoveItemFromModel");
                                        } 
                                    }
                                });
                            } 

                        } else {
                            var prop = item.GetProperty(f.PropertyName);
                            if (prop != null && prop is IRSProxyItem) {
                                toBeRemoved.Add(() => {
                                    item.SetProperty(f.PropertyName, null);
                                });
                            }
                        }
                    }
                }
            }

            // Each action runs in its own try, so one failing reference does not stop the others
            // or the final removal from the indexes.
            foreach (var rem in toBeRemoved) {
                try {
                    rem();
                } catch (Exception e) {
                    _log.UnhandledException(e, "RemoveItemFromModel");
                }
            }

            InternalRemove(item);
        }

        /// <summary>
        /// A null item is ignored. Messages and the deferred report removal happen only when the
        /// dictionary actually held the ID, so removing an item that is not loaded notifies no one.
        /// </summary>
        private void InternalRemove(IRSProxyItem item)
        {
            bool bRemoved = false;
            _locker.EnterWriteLock();
            try
            {
                if (item != null)
                {
                    _tree.Remove(item.EntityTypeID, item.ID);
                    bRemoved = _itemCol.Remove(item.ID);
                }
            }
            finally
            {
                _locker.ExitWriteLock();
            }

            if (bRemoved) {
                this.SendModelChangedMessage<ModelItemRemoved>(item);
                ReportModel.RemoveItemDeferred(item);
            }
        }

        /// <summary>
        /// Builds a message of type T holding the single item on the calling thread and sends it
        /// through the dispatcher helper's Invoke.
        /// </summary>
        private void SendModelChangedMessage<T>(IRSProxyItem item) where T : MessageBase, new()
        {
            var message = new T { Items = new[] { item } };

            _dispatcherHelper.Invoke(() => {
                _messenger.Send<T>(message);
            });
        }

        /// <summary>
        /// Returns a new list, so callers can change it without holding the lock. Example: if type
        /// A has children B and C, the list holds A's items, then B's, then C's, in the order
        /// GetChildren returns them.
        /// </summary>
        public IList<IRSProxyItem> GetItems(Guid type, bool inherit = true)
        {
            _locker.EnterReadLock();
            try
            {
                var list = new List<IRSProxyItem>();
                list.AddRange(_tree.GetSubValues(type));

                // Subtypes are included only when inherit is true and a hierarchy has been set.
                // Otherwise only exact-type items are returned.
                if (inherit && _typeHierarchy != null)
                {
                    foreach (var subType in _typeHierarchy.GetChildren(type.ToString()))
                    {
                        list.AddRange(_tree.GetSubValues(new Guid(subType)));
                    }
                }

                return list;
            }
            finally
            {
                _locker.ExitReadLock();
            }
        }

        public IList<IRSProxyItem> GetItems(string type, bool inherit = true)
        {
            // Guid.Parse throws FormatException on malformed input, whereas GetItem(string)
            // returns null.
            return GetItems(Guid.Parse(type), inherit);
        }

        /// <summary>
        /// The snapshot is copied under the read lock, so later adds and removes do not affect the
        /// returned list.
        /// </summary>
        public IList<IRSProxyItem> GetAllItems()
        {
            _locker.EnterReadLock();
            try
            {
                var list = new List<IRSProxyItem>();
                list.AddRange(_itemCol.Values);
                return list;
            }
            finally
            {
                _locker.ExitReadLock();
            }
        }

        /// <summary>
        /// Changes are buffered in the change list until a caller collects them.
        /// </summary>
        public void AddNewChange(ChangeBase change)
        {
            changes.AddItem(change);
        }
        
        public IList<ChangeBase> GetAllChanges()
        {
            // The list is returned and emptied in one call, so each buffered change is handed out
            // once.
            return changes.GetAndClearList();
        }

        public bool MergeChange(ChangeBase change)
        {

            // The item is found by instance ID alone. A change for an item that is not loaded is
            // dropped and gives false.
            var item = GetItem(change.EntityTypeID, change.EntityInstanceID);
            if (item != null)
            {
                try
                {
                    // The update, the report refresh and the sync event share one try, so a failed
                    // update skips the later steps and is only logged.
                    item.UpdateWithChanges(change);
                    ReportModel.AddItem(item, true);
                    _eventDispatcher.RaiseEvent(new ItemSyncedEvent { Item = item, Change = change });
                }
                catch (Exception e)
                {
                    _log.UnhandledException(e, "MergeChange");
                }
                // Python library items reinitialize the Python engine so that new methods become
                // available. This happens even when the update above failed.
                if (item.EntityTypeID == RSEntityTypes.RSPythonLibrary && item.EntityTypeID == RSEntityTypes.RSPythonLibrary)
                {
                    // Reinitialize python to get new methods...
                    _container.Resolve<IPythonHost>().InitializePythonEngine();
                }

                // True means the item was found, not that the update succeeded.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Changes are merged in sequence order. A false result for any change is ignored.
        /// </summary>
        public void MergeChanges(IEnumerable<ChangeBase> changes)
        {
            foreach (var change in changes)
            {
                MergeChange(change);
            }
        }

        /// <summary>
        /// Saves a new item
        /// </summary>
        /// <param name="item"></param>
        [Obsolete("Use save instead")]
        public void SaveNewItem(IRSProxyItem item)
        {
            SaveNewItem(new List<IRSProxyItem> { item });
        }

        /// <summary>
        /// Saves a number of new items
        /// </summary>
        /// <param name="items"></param>
        [Obsolete("Use save instead")]
        public void SaveNewItem(List<IRSProxyItem> items)
        {
            // Behaves the same as Save(IEnumerable), since both hand the list to DataManager.Save.
            var dataManager = _container.Resolve<DataManager>();
            dataManager.Save(items);
        }

        public void SaveChangesOnItem(IRSProxyItem item)
        {
            var dataManager = _container.Resolve<DataManager>();
            // Behaves the same as Save(IRSProxyItem).
            dataManager.Save(item);
        }

        public IDataExtractor DataExtractor
        {
            get
            {
                // Resolved from the container on first access and reused afterwards.
                if (_dataExtractor == null)
                {
                    _dataExtractor = _container.Resolve<IDataExtractor>();
                }
                return _dataExtractor;
            }
        }

        public ObservableCollection<Dimension> AllDimensionTypes
        {
            get
            {
                // A new collection is built on every access from the loaded dimension model items
                // and the entity definitions.
                ObservableCollection<Dimension> dimensions = new ObservableCollection<Dimension>();
                // Gets the items that are dimension models...
                foreach (dynamic item in this.GetItems(RSEntityTypes.RSDimensionModel))
                {
                    // DimensionGUID holds a Guid string. Models whose type has no definition add
                    // nothing, including nothing from their field models.
                    Guid id = new Guid(item.DimensionGUID);
                    RSMetaEntity entity = null;
                    if (this.EmptyTypes.ContainsKey(id))
                    {
                        entity = this.EmptyTypes[id];
                    }

                    if (entity != null)
                    {
                        dimensions.Add(new Dimension {EntityTypeID = id, Name = entity.Caption});

                        if (item.FieldDefinitionModels != null)
                        {
                            foreach (var PropModel in item.FieldDefinitionModels)
                            {
                                var entity1 = (from x in this.EmptyTypes.Values
                                    where x.Columns.ContainsKey(new Guid(PropModel.FieldDefinitionGuid))
                                    select x).FirstOrDefault();
                                if (entity1 != null)
                                {
                                    // A dimension is added only once per entity type ID. Example:
                                    // two field models whose fields both belong to type T add T a
                                    // single time.
                                    if (dimensions.Count(x => x.EntityTypeID == entity1.ID) <= 0)
                                    {
                                        dimensions.Add(new Dimension {EntityTypeID = entity1.ID, Name = entity1.Caption});
                                    }
                                }
                                // Nested field models are walked even when the field's owning type
                                // was not found.
                                this.LoadDimensionProperties(PropModel, dimensions);
                            }
                        }
                    }
                }

                return dimensions;
            }
        }

        /// <summary>
        /// Finds the first definition that has each nested field as a column and adds it as a
        /// dimension if it is new. It recurses into every child except one whose
        /// FieldDefinitionGuid equals its parent's, so a model that lists itself is not walked
        /// again.
        /// </summary>
        private void LoadDimensionProperties(dynamic PropertyModel, ObservableCollection<Dimension> dimensions)
        {
            if (PropertyModel.FieldDefinitionModels != null)
            {
                foreach (dynamic propModel in PropertyModel.FieldDefinitionModels)
                {
                    var entity1 = (from x in this.EmptyTypes.Values
                        where x.Columns.ContainsKey(new Guid(propModel.FieldDefinitionGuid))
                        select x).FirstOrDefault();
                    if (entity1 != null)
                    {
                        if (dimensions.Count(x => x.EntityTypeID == entity1.ID) <= 0)
                        {
                            dimensions.Add(new Dimension {EntityTypeID = entity1.ID, Name = entity1.Caption});
                        }
                    }

                    if (propModel.FieldDefinitionGuid != PropertyModel.FieldDefinitionGuid)
                    {
                        this.LoadDimensionProperties(propModel, dimensions);
                    }
                }
            }
        }

        #region WrapperMethods

        public IRSProxyItem GetItem(string id)
        {
            Guid guid;
            // A malformed id gives null rather than an exception.
            if (!Guid.TryParse(id, out guid))
            {
                return null;
            }

            return GetItem(guid);
        }

        public IRSProxyItem CreateNew(string type)
        {
            Guid typeGuid;

            // A malformed type string gives null. Otherwise the result depends on whether a
            // DataManager is registered.
            if (Guid.TryParse(type, out typeGuid))
            {
                return CreateNew(typeGuid);
            }
            return null;
        }

        /// <summary>
        /// Retrieves whether or not an item is currently loaded in the data model.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool ContainsItem(IRSProxyItem item)
        {
            // A null item counts as not loaded.
            if (item != null)
            {
                return ContainsItem(item.ID);
            }

            return false;
        }

        /// <summary>
        /// Retrieves whether or not an item is current loaded in the data model.
        /// </summary>
        /// <param name="id">Id of the entity.</param>
        /// <returns>True if the entity is loaded, otherwise false.</returns>
        /// <remarks></remarks>
        public bool ContainsItem(Guid id)
        {
            _locker.EnterReadLock();
            try
            {
                // Checks only whether the ID is indexed. An item saved through the DataManager
                // counts here only once it has been added to this model.
                return _itemCol.ContainsKey(id);
            }
            finally
            {
                _locker.ExitReadLock();
            }
        }

        public bool ContainsItem(string id)
        {
            Guid guid;
            // A malformed id counts as not loaded.
            if (Guid.TryParse(id, out guid))
            {
                return ContainsItem(guid);
            }

            return false;
        }
        #endregion
    }
}
