/*
 * Merges changes that other clients write to the data store into the local model. A store event
 * queues each incoming change. A background loop started by the constructor takes the oldest
 * changes in batches and applies them. Changes that cannot apply yet go into ChangesOnHold, keyed
 * by entity instance ID, and are queued again once that instance's new-item change merges.
 * References from a new item to items that have not arrived are kept in LostReferenceList and
 * filled in when the target item merges. Held lists whose newest change is over an hour old are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Data.Client.Model;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Microsoft.Practices.ServiceLocation;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using DataRepositoryShared.Data;
using ALNEVIO.RSProduction.Framework.Scripting;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Data;
using DataRepositoryShared;
using Library.DataRepositoryShared;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Linq.Expressions;
using ALNEVIO.RSProduction.Utils;
using System.Threading.Tasks;
using Library.Data;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public partial class DataManager
    {
        /// <summary>
        /// Time in milliseconds the merge loop waits on mergeWait between passes.
        /// </summary>
        public int MergeChangeSleeptime { get; set; } = 500;
        /// <summary>
        /// Upper limit on how many pending changes one pass takes, oldest ChangeDate first.
        /// </summary>
        public int MergeChangeAmount { get; set; } = 10000;
        /// <summary>
        /// Changes from other clients waiting to be merged. The store event adds to it, and so does
        /// re-queuing from ChangesOnHold.
        /// </summary>
        private Library.DataRepositoryShared.Syncronization.ThreadsafeChangeBaseList PendingChanges = new Library.DataRepositoryShared.Syncronization.ThreadsafeChangeBaseList();
        /// <summary>
        /// Keyed by the ID of a referenced item not yet in the model. Each entry records the proxy
        /// and field that should point to that item once it arrives.
        /// </summary>
        private Dictionary<Guid, List<LostReference>> LostReferenceList = new Dictionary<Guid, List<LostReference>>();
        private ManualResetEvent mergeWait = new ManualResetEvent(false);
        /// <summary>
        /// Changes that could not be applied, grouped by EntityInstanceID until their item arrives,
        /// is deleted or the list goes stale.
        /// </summary>
        public Library.DataRepositoryShared.Syncronization.ThreadsafeGenericGuidDictionary<List<ChangeBase>> ChangesOnHold = new Library.DataRepositoryShared.Syncronization.ThreadsafeGenericGuidDictionary<List<ChangeBase>>();

        private IUnityContainer _container;
        private IDataStore _store;
        private IEnvironment _environment;
        private ILog _log;
        private IComponentFactory _factory;
        private IEventDispatcher _eventDispatcher;
        private IDataModel _model;
        private IPythonHost _python;
        private IMessenger _messenger;
        private ISerializeHelper _serializeHelper;
        private IRSItemDataProxy _typeBuilder;
        private IClientStatisticService _statistics;
        private ThreadWorker _threadWorker;
        private Task _changeMerger;

        /// <summary>
        /// Receive counters, incremented with Interlocked and logged together on every 1000th
        /// received change.
        /// </summary>
        private long _receivedTotal;
        private long _receivedChange;
        private long _receivedNewItem;
        private long _receivedRemoveItem;


        /// <summary>
        /// Counts merge-loop passes. On-hold pruning runs whenever this is a multiple of 1000,
        /// which includes the very first pass at 0.
        /// </summary>
        int _numberOfExecutions;

        private Dictionary<Guid, RSMetaEntity> _entityDefinitions;
        private IDispatcherHelper _dispatcherHelper;
        private bool PreInitIsActive = true;
        private ProgressMessenger PreInitProgress;

        private Library.DataRepositoryShared.Syncronization.ThreadsafeGenericList<RSEntity> entityList = new Library.DataRepositoryShared.Syncronization.ThreadsafeGenericList<RSEntity>();
        Task CurrentInit;

        private Guid PluginMaster = new Guid("feb2d9c6-df75-4cf6-a52a-d5794689119f");


        /// <summary>
        /// Responsible for initialaizing the IDataStore, and moving information back and forth through it
        /// </summary>
        public DataManager(IUnityContainer container, IDataStore store, IEnvironment environment, IComponentFactory factory, ILog log, IEventDispatcher eventDispatcher, IDataModel model, IRSItemDataProxy typeBuilder, IPythonHost python, IMessenger messenger, IDispatcherHelper dispatcherHelper, ISerializeHelper serializeHelper)
        {
            _container = container;
            _store = store;
            _environment = environment;
            _log = log;
            _factory = factory;
            _eventDispatcher = eventDispatcher;
            _model = model;
            _typeBuilder = typeBuilder;
            _python = python;
            _messenger = messenger;
            _dispatcherHelper = dispatcherHelper;
            _serializeHelper = serializeHelper;
            _statistics = container.Resolve<IClientStatisticService>();
            _threadWorker = new ThreadWorker(dispatcherHelper, log, 10000, 50);


            // The merge loop runs on its own task until _environment.ShuttingDown becomes true.
            _changeMerger = Task.Factory.StartNew(() =>
            {
                MergeChangeWorkingMethod();
            });


            FailedLoadModelAttempts = 1;

            // Loading definitions is queued on the thread pool, so the constructor returns before
            // _entityDefinitions is filled.
            Initialize();
        }

        private void SaveModel()
        {
            // The model is saved by passing a new RSStopItem to Save.
            Save(new RSStopItem());
        }


        [Obsolete]
        private void SaveNewItem(IEnumerable<IRSProxyItem> items, Action<IEnumerable<IRSProxyItem>, Exception> callback)
        {
            // Only the items are forwarded to Save.
            Save(items);
        }

        private RSAddress CreateAddress(IRSProxyItem item)
        {
            return new RSAddress()
            {
                ID = item.ID,
                EntityType = item.EntityTypeID
            };
        }

        private void Initialize()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadDefinitions));
        }

        Dictionary<string, bool> messageCache = new Dictionary<string, bool>();

        /// <summary>
        /// Listens for changes from the data store made by other clients, and queues them for merging into the model.
        /// </summary>
        private void _store_ChangeRecievedEvent(object sender, DataRepositoryShared.Syncronization.ChangeRecievedEventArgs e)
        {
            // Changes whose SourceClientID is this store's own ID are ignored, so the client does
            // not merge its own edits a second time.
            if (e.Change.SourceClientID != _store.ID)
                PendingChanges.AddItem(e.Change);
        }

        /// <summary>
        /// Sorts a change into one of four paths: a compressed snapshot, a new item, a removal
        /// (NewEntity disabled), or a field change (no NewEntity). Each path either marks the
        /// change merged in the store, acknowledges it as saved, or holds it.
        /// </summary>
        private void MergeChange(ChangeBase Change)
        {
            Interlocked.Increment(ref _receivedTotal);
            // With this check a status line is logged at 1000, 2000, 3000 and so on received
            // changes.
            if (_receivedTotal % 1000 == 0)
            {
                
                _log.Debug($"Recieved changes status message: Total: {_receivedTotal}, Change: {_receivedChange}, New: {_receivedNewItem}, Removed: {_receivedRemoveItem}", nameof(MergeChange));
            }

            var ch = Change;
            if (RSEntityTypes.IsCompressedSnapshotChange(ch))
            {
                Interlocked.Increment(ref _receivedChange);
                // The loaded compressed item is captured before applying, so
                // RaiseCompressedModelEvents can compare the state before and after.
                var cur = _model.DataPackagingService.FindLoadedCompressedItem(ch);
                if (_model.DataPackagingService.ApplyCompressedEntityChange(ch))
                {
                    _store.ChangeMergedInModel(Change.Id);
                    RaiseCompressedModelEvents(ch, cur);
                }
                else
                {
                    // blame it on race conditions.
                    AddChangeToOnholdCollection(ch);
                }


            }
            else
            {


                // A change with a non-null, enabled NewEntity counts as a new item. A non-null,
                // disabled NewEntity counts as a removal. A change without a NewEntity is a field
                // change.
                bool IsNewItem = (ch.NewEntity != null && !ch.NewEntity.Disabled);
                bool IsRemoved = ch.NewEntity != null && ch.NewEntity.Disabled;

                if (IsNewItem)
                {
                    Interlocked.Increment(ref _receivedNewItem);
                    RSEntity item = ch.NewEntity;

                    // The lookup passes Guid.Empty as the type and the item ID, so an existing
                    // item is found without knowing its type.
                    if (_model.GetItem(Guid.Empty, item.Id) == null)
                    {
                        IRSProxyItem proxyItem = _typeBuilder.CreateInstance(item);
                        if (proxyItem != null)
                        {
                            // Needs the definition for this item's EntityTypeId to be present in
                            // _entityDefinitions.
                            InitializeProxyInstance(proxyItem, _entityDefinitions[item.EntityTypeId], item, _serializeHelper, _dispatcherHelper);

                            // The order matters. First record this item's references to items not
                            // yet present, then merge it. Only after that fill in references that
                            // other items were waiting to make to this one.
                            CheckReferences(proxyItem, Change.NewEntity);
                            UpdateReferences(proxyItem);
                            _model.MergeNewItem(proxyItem);
                            SyncPendingReferences(proxyItem);
                            _model.DataPackagingService?.TryAddLiveItemToPackages(proxyItem);
                        }
                        // The change is marked merged even when CreateInstance returned null.
                        _store.ChangeMergedInModel(Change.Id);
                    }
                    else
                    {
                        // For a duplicate new item, the main hub reports the change as saved so it
                        // does not stay outstanding. The existing item is still offered to the
                        // packages.
                        if (_store.IsMainHub)
                        {
                            
                            _store.ReportSavedChanges(new List<Guid>() { Change.Id });
                        }
                        _model.DataPackagingService?.TryAddLiveItemToPackages(_model.GetItem(Guid.Empty, item.Id));



                        _log.Warning("ChangeRecievedEvent: Trying to add a new item which is already in the model! InstanceID= " + Change.NewEntity.Id.ToString() + " entityTypeID= " + Change.NewEntity.EntityTypeId.ToString(), nameof(MergeChange));
                    }

                }
                else if (IsRemoved)
                {
                    Interlocked.Increment(ref _receivedRemoveItem);
                    var itm = _model.GetItem(ch.NewEntity.EntityTypeId, ch.NewEntity.Id);
                    if (itm != null)
                    {
                        itm.Disabled = true;
                        // Removal from the model runs through the dispatcher with a 60000 ms
                        // timeout, after the item has already been flagged Disabled.
                        _dispatcherHelper.InvokeSynchronized(new Action(() => _model.RemoveItemFromModel(itm)), 60000);
                        _store.ChangeMergedInModel(Change.Id);
                    }
                    else
                    {
                        if (_store.IsMainHub)
                        {
                            
                            _store.ReportSavedChanges(new List<Guid>() { Change.Id });
                        }
                        _log.Warning("ChangeRecievedEvent: Trying to remove an item which is not present in the model! InstanceID= " + Change.NewEntity.Id.ToString() + " entityTypeID= " + Change.NewEntity.EntityTypeId.ToString(), nameof(MergeChange));

                    }
                }
                else
                {
                    Interlocked.Increment(ref _receivedChange);

                    // If the model cannot merge the field change, it is acknowledged on the main
                    // hub when the instance is in DeletedItems. Otherwise it is held until its
                    // item arrives.
                    if (_model.MergeChange(Change))
                    {
                        _store.ChangeMergedInModel(Change.Id);
                        if (ch.EntityTypeID == RSEntityTypes.RSCategorizedStop)
                        {
                            // Tries a lookup by the change's type first, then falls back to a
                            // lookup by ID only.
                            IRSProxyItem item = _model.GetItem(ch.EntityTypeID, ch.EntityInstanceID) ?? _model.GetItem(Guid.Empty, ch.EntityInstanceID);
                            _model.DataPackagingService?.TryAddLiveItemToPackages(item);
                        }
                    }
                    else if (_store.DeletedItems.ContainsKey(Change.EntityInstanceID))
                    {
                        if (_store.IsMainHub)
                        {
                            _store.ReportSavedChanges(new List<Guid>() { Change.Id });
                        }
                    }
                    else
                    {
                        AddChangeToOnholdCollection(Change);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in every reference that was waiting for proxy. For a many-reference field, proxy
        /// is added to the collection property named by the field caption with illegal characters
        /// removed. For a single reference, UpdateReference is used. The entry is removed only
        /// after all waiting references succeed; if any step throws, the error is logged and the
        /// entry stays.
        /// </summary>
        private void SyncPendingReferences(IRSProxyItem proxy)
        {
            try
            {
                if (LostReferenceList.ContainsKey(proxy.ID))
                {
                    foreach (LostReference item in LostReferenceList[proxy.ID])
                    {
                        if (item.FieldDefinition.ManyReference)
                        {
                            RSReferenceCollectionBase value = item.SourceEntity.GetProperty<RSReferenceCollectionBase>(TypeHelper.RemoveIllegalChars(item.FieldDefinition.Caption));
                            if (value != null)
                            {
                                value.InternalAdd(proxy);
                            }
                        }
                        else
                        {
                            item.SourceEntity.UpdateReference(item.FieldDefinition, proxy, ReferenceChangeMode.Add, true, false, false, false);
                        }
                    }
                    LostReferenceList.Remove(proxy.ID);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Unable to set pending reference on item: {proxy.ID}", ex, nameof(SyncPendingReferences));
            }
        }

        /// <summary>
        /// Checks the propety for building missing references.
        /// </summary>
        private void CheckReferences(IRSProxyItem proxy, RSEntity entity)
        {
            try
            {
                // Only reference columns that are not calculated are checked.
                var referenceFields = proxy.MetaEntity.Columns.Where(f => f.Value.IsReference && !f.Value.IsCalculated).ToList();
                foreach (KeyValuePair<Guid, RSMetaField> fieldDefinition in referenceFields)
                {
                    RSField field = entity.FieldData.Values.FirstOrDefault(x => x.FieldDefinitionId == fieldDefinition.Key);
                    dynamic propertyValue = proxy.GetProperty(TypeHelper.RemoveIllegalChars(fieldDefinition.Value.Caption));
                    if (field != null)
                    {
                        // The field's DataValue is cast to a list of referenced IDs.
                        foreach (Guid reference in (List<Guid>)field.DataValue)
                        {

                            bool isLost = false;
                            // A many-reference counts as lost when the collection property is
                            // missing or lacks the ID. A single reference counts as lost only when
                            // its property is null.
                            if (fieldDefinition.Value.ManyReference)
                            {
                                if (propertyValue == null || !(propertyValue is RSReferenceCollectionBase) || ((RSReferenceCollectionBase)propertyValue).FirstOrDefault(x => x.ID == reference) == null)
                                {
                                    isLost = true;
                                }
                            }
                            else if (propertyValue == null)
                            {
                                isLost = true;
                            }
                            if (isLost)
                            {
                                LostReference lostRef = new LostReference();
                                lostRef.SourceEntity = proxy;
                                lostRef.FieldDefinition = fieldDefinition.Value;
                                lostRef.DestinationEntityID = reference;

                                // Several source items can wait on the same missing reference, so
                                // each key holds a list.
                                if (LostReferenceList.ContainsKey(reference))
                                    LostReferenceList[reference].Add(lostRef);
                                else
                                    LostReferenceList.Add(reference, new List<LostReference>() { lostRef });
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error while checking references on item {proxy.Caption} with id: {proxy.ID} of type: {proxy.EntityTypeID}", ex, nameof(CheckReferences));
            }
        }

        private void MergeChangeWorkingMethod()
        {
            while (!_environment.ShuttingDown)
            {
                try
                {
                    // Takes a snapshot of the oldest changes. For example, with 15000 pending and
                    // the default amount of 10000, the oldest 10000 are handled now and the rest
                    // in a later pass.
                    var changes = PendingChanges.GetList().OrderBy(X => X.ChangeDate).Take(MergeChangeAmount).ToList();

                    // Changes that carry an entity (new items and removals) are processed before
                    // field changes in the same pass. A field change for an item created in this
                    // batch then finds the item already in the model.
                    foreach (var Change in changes.Where(x => x.NewEntity != null).ToList())
                    {
                        try
                        {
                            MergeChange(Change);

                            // The change is removed only after MergeChange returns. If MergeChange
                            // throws, the change stays pending and is tried again in a later pass.
                            PendingChanges.RemoveItem(Change);

                            // When an enabled entity merges, its held changes go back into
                            // PendingChanges for the next pass. When a removal merges, the main
                            // hub acknowledges the held changes and they are discarded.
                            if (Change.NewEntity.Disabled == false && ChangesOnHold.ContainsKey(Change.EntityInstanceID))
                            {
                                PendingChanges.AddItems(ChangesOnHold.GetItem(Change.EntityInstanceID));
                                ChangesOnHold.RemoveItem(Change.EntityInstanceID);
                            }
                            else if (Change.NewEntity.Disabled == true && ChangesOnHold.ContainsKey(Change.EntityInstanceID))
                            {
                                if (_store.IsMainHub)
                                {
                                    var xi = ChangesOnHold.GetItem(Change.EntityInstanceID);
                                    _store.ReportSavedChanges(xi.Select(x => x.Id).ToList());
                                }
                                ChangesOnHold.RemoveItem(Change.EntityInstanceID);
                            }
                        }
                        catch
                        {

                        }


                    }

                    foreach (var change in changes.Where(x => x.NewEntity == null).ToList())
                    {
                        try
                        {

                            // A field change is merged only if its item is in the model. If the
                            // item was deleted, the change is acknowledged on the main hub.
                            // Otherwise it is held. In every case that does not throw, the change
                            // then leaves PendingChanges.
                            if (_model.GetItem(change.EntityInstanceID) != null)
                            {
                                MergeChange(change);
                            }
                            else if (_store.DeletedItems.ContainsKey(change.EntityInstanceID))
                            {
                                if (_store.IsMainHub)
                                {
                                    _store.ReportSavedChanges(new List<Guid>() { change.Id });
                                }
                                _log.Warning("Change attempted on already deleted item! instanceID= " + change.EntityInstanceID.ToString() + " entityTypeID= " + change.EntityTypeID.ToString(), nameof(MergeChangeWorkingMethod));
                            }
                            else
                            {
                                AddChangeToOnholdCollection(change);
                            }

                            PendingChanges.RemoveItem(change);
                        }
                        catch
                        {

                        }
                    }

                }
                catch
                { }

                // Every 1000 passes, a held list is dropped when its newest change is more than an
                // hour older than RSDateTime.Now.
                if (_numberOfExecutions % 1000 == 0)
                {
                    foreach (var list in ChangesOnHold.GetList())
                    {
                        var item = list.OrderByDescending(x => x.ChangeDate).FirstOrDefault();

                        if (item == null || item.ChangeDate < ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now.AddHours(-1))
                        {
                            ChangesOnHold.RemoveItem(item.EntityInstanceID);
                        }
                    }
                }

                // The pause is at least MergeChangeSleeptime, so with the default 500 ms the
                // pruning check comes roughly every 500 seconds plus processing time.
                mergeWait.WaitOne(MergeChangeSleeptime);
                _numberOfExecutions++;
            }
        }

        /// <summary>
        /// Starts a new held list for an unseen instance ID, or appends to the existing list.
        /// </summary>
        private void AddChangeToOnholdCollection(ChangeBase change)
        {
            if (!ChangesOnHold.ContainsKey(change.EntityInstanceID))
            {
                ChangesOnHold.AddItem(change.EntityInstanceID, new List<ChangeBase>() { change });
            }
            else
            {
                ChangesOnHold.GetItem(change.EntityInstanceID).Add(change);
            }
        }
    }
}
