/*
 * Keeps a local data repository and a remote aggregation server in step, passing change records
 * between the system manager's data store and a WCF sync client. InitializeComponent builds a
 * Unity container, connects the client, boots the framework through Initialize and starts a
 * background thread running HookUpLocalData. Until the local data model is available, incoming
 * server changes are queued in remoteChangesPending and replayed once. Local data store changes
 * are always queued and drained every 15 seconds. Both directions filter by a per-type dictionary
 * of sync definitions that is refreshed at most once a minute. CloneChange stamps the client's ID
 * on forwarded changes so their echoes are ignored.
 */
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using ALNEVIO.RSProduction.Utils;
using Library.Data;
using Library.Data.Interfaces;
using Library.Data.Storage.Local;
using Library.Utils;
using Microsoft.Practices.Unity;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Utils;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;
using Library.DataProxy.Helpers;
using Library.DataRepositoryShared.Syncronization;
using Library.Syncronization.WCF;
using System.Linq;
using ALNEVIO.AggregationManager.Framework;
using ALNEVIO.RSProduction.Framework.Scripting;
using Library.ServerClient.Data;
using IComponent = Library.Data.IComponent;

namespace Component.AggregationModule
{
    public class AggregationManager : IComponent
    {
        public AggregationManager()
        {

        }
        /// <summary>
        /// Returns a fresh random Guid on each call; InitializeComponent calls it once, so the
        /// client gets a new ID on every initialization.
        /// </summary>
        private Guid GetUniqueMachineID()
        {
            return Guid.NewGuid();
        }
        /// <summary>
        /// InitializeComponent overwrites this before Initialize passes it to BootFramework.
        /// </summary>
        private Guid currentUser = RSInstances.RSSystemServicesUser;

        ISystemManager systemManager;
        /// <summary>
        /// Set as the environment's StartupModuleID in Initialize before the framework boots.
        /// </summary>
        static readonly Guid diagnosticModule = new Guid("561ffc50-3cef-4191-b03e-1a0c59dbf429");
        private Thread getLocalData;
        private IDataStore localClient;
        private ISerializeHelper serializerHelper;
        private ILog log;
        private IDataModel localDataModel;
        /// <summary>
        /// Set by the background thread once a local data model is obtained; from then on
        /// LocalClient_ChangeRecievedEvent applies server changes directly instead of queueing
        /// them.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Guards the data store subscription so the five-second retry loop in HookUpLocalData
        /// never attaches the handler twice.
        /// </summary>
        private bool listenerHookedUp;
        /// <summary>
        /// Replaced by a new UnityContainer in InitializeComponent, so everything that resolves
        /// from it must run after that point.
        /// </summary>
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// Keyed by the ID of each sync definition's DataType; the values are read dynamically for
        /// their SyncChanges flag. Rebuilt by DoRemoteChange and DoLocalChange.
        /// </summary>
        private Dictionary<Guid, object> syncEntities = new Dictionary<Guid, object>();
        /// <summary>
        /// Server changes that arrived before the local data model was ready; drained once by
        /// HookUpLocalData.
        /// </summary>
        private ThreadsafeChangeBaseList remoteChangesPending = new ThreadsafeChangeBaseList();
        /// <summary>
        /// Local data store changes from other sources, drained every 15 seconds by the background
        /// loop; failed items stay queued and are retried on the next pass.
        /// </summary>
        private ThreadsafeChangeBaseList localChangesPending = new ThreadsafeChangeBaseList();
        /// <summary>
        /// Each interface is first mapped to a type and then given an instance. In Unity the later
        /// registration under the same default name wins, so Resolve returns these single
        /// instances, including the aggregation TypeResolver bound to its proxy-type namespace.
        /// </summary>
        private void RegisterContainerTypes()
        {

            Container.RegisterType<IPythonHost, PythonHost>();
            Container.RegisterType<ITypeResolver, ALNEVIO.RSProduction.Framework.TypeResolver>();
            Container.RegisterType<ISerializeHelper, ALNEVIO.RSProduction.Framework.SerializeHelper>();
            Container.RegisterType<IDispatcherHelper, ALNEVIO.RSProduction.Framework.DispatcherHelper>();
            Container.RegisterInstance<IPythonHost>(new PythonHost());
            Container.RegisterInstance<IMessenger>(new ALNEVIO.RSProduction.Framework.Infrastructure.Messenger());
            ALNEVIO.AggregationManager.Framework.TypeResolver rs = new ALNEVIO.AggregationManager.Framework.TypeResolver();
            rs.NameSpace = "ALNEVIO.AggregationModule.ProxyTypes";
            Container.RegisterInstance<ITypeResolver>(rs);
            Container.RegisterInstance<ISerializeHelper>(new ALNEVIO.RSProduction.Framework.SerializeHelper());
            Container.RegisterInstance<IDispatcherHelper>(new ALNEVIO.RSProduction.Framework.DispatcherHelper());
            Container.RegisterType<IRSProxyItem, RSProxyItem>();
            Container.RegisterType<IRSItemDataProxy, RSItemDataProxyAggregation>();

            // The local store is constructed with this same container and is registered after all
            // the other entries.
            Container.RegisterInstance<ILocalDataStore>(new LocalDataStore(Container));
        }
        #region IComponent Members

        public Guid ComponentId
        {
            get { return new Guid("656d72d5-33b5-4f5e-9fbb-d5d7f710da2a"); }
        }
        public string ComponentCaption
        {
            get { return "Aggregationmanager"; }
        }

        public string ComponentDescription
        {
            get { return "Aggregationmanager"; }
        }
        /// <summary>
        /// Two default settings. InitializeComponent looks them up by these Ids, not by
        /// SettingName, and falls back to the same values when they are absent.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>() {new ComponentSetting() {ComponentID= this.ComponentId, Id=new Guid("d76c24b6-8483-4f4c-9c7f-7a2acfd208a8"), SettingName="AggregationServerURL", Value="aggregation-server.example" }
            ,new ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("5a71cfef-f1b9-42df-80b0-846bcac0c584"), SettingName = "AggregationServerInstallationNumber", Value = "5555" } };
        }
        /// <summary>
        /// Lazily resolved and cached on first use; Container must already be set or the first
        /// access throws.
        /// </summary>
        public ISerializeHelper SerializerHelper
        {
            get
            {
                if (serializerHelper == null)
                {
                    serializerHelper = Container.Resolve<ISerializeHelper>();
                }
                return serializerHelper;
            }
        }
        /// <summary>
        /// A missing setting falls back to its default, but a non-numeric installation number makes
        /// long.Parse throw. The client's event is attached before Initialize boots the framework,
        /// and the background thread starts last.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<Library.Data.ComponentSetting> settings, long installationID)
        {
            string serverUrl =settings.Where(x=>x.Id== new Guid("d76c24b6-8483-4f4c-9c7f-7a2acfd208a8")).Select(x=>x.Value).FirstOrDefault()?? "aggregation-server.example";
            long installationNr = long.Parse(settings.Where(x => x.Id == new Guid("5a71cfef-f1b9-42df-80b0-846bcac0c584")).Select(x => x.Value).FirstOrDefault() ?? "5555");
            currentUser = new Guid("64582b04-1324-4db8-8aa5-d2652a8c209f");

            Container = new UnityContainer();

            Messenger msg = new Messenger();
            Container.RegisterType<IMessenger, Messenger>();
            Container.RegisterInstance<IMessenger>(msg);

            systemManager = system;
            log = systemManager.Log;
            Container.RegisterInstance<ILog>(systemManager.Log);
            RegisterContainerTypes();
          
            localClient = new Library.Syncronization.WCF.WCFClient(Container.Resolve<IMessenger>(), systemManager.Log, false);
            localClient.StartConnection(GetUniqueMachineID(),  installationNr, serverUrl, new JSONLocalStorage(systemManager.Log, "..\\..\\LocalStorage\\Aggregation"));
            localClient.ChangeRecievedEvent += LocalClient_ChangeRecievedEvent;
            Initialize(localClient);
            getLocalData = new System.Threading.Thread(HookUpLocalData);
            getLocalData.IsBackground = true;
            getLocalData.Start();
        }



        /// <summary>
        /// Runs on the background thread in three phases. First it polls every five seconds until
        /// the server client returns a data model, swallowing errors so it can retry. Next it
        /// replays queued server changes once; failed ones are logged and left in the list. Finally
        /// it loops forever, draining local changes every 15 seconds. The loop does not keep the
        /// process alive because the thread is a background thread.
        /// </summary>
        private void HookUpLocalData()
        {
            while (!initialized)
            {
                try
                {

                    // Subscribes before the data model exists, so local changes made while waiting
                    // are already queued.
                    if (!listenerHookedUp)
                    {
                        systemManager.DataRepository.DataStore.ChangeRecievedEvent += Datastore_ChangeRecievedEvent;
                        listenerHookedUp = true;
                    }
                    // If ServerClient is not an IServerClient, the cast throws; the exception is
                    // swallowed and the attempt is repeated five seconds later.
                    localDataModel = (IDataModel)((IServerClient)systemManager.ServerClient).GetDataModel();
                    if (localDataModel != null)
                    {

                        //hookup to localdatamodel
                        PythonHost.LocalModel = localDataModel;
                        PythonHost.CurrentEnvironment = Container.Resolve<IEnvironment>();

                        // The handler is subscribed here only if the earlier subscription has not
                        // happened yet, so each local change is queued once.
                        if (!listenerHookedUp)
                        {
                            systemManager.DataRepository.DataStore.ChangeRecievedEvent += Datastore_ChangeRecievedEvent;
                            listenerHookedUp = true;
                        }
                        // Set before the replay below runs, so new server changes can be applied
                        // directly while the queued ones are still being replayed.
                        initialized = true;

                    }
                }
                catch (Exception)
                {
                    //forget it
                }

                // Also runs after success, so the loop exits about five seconds after the model is
                // found.
                Thread.Sleep(5 * 1000);
            }
            if (remoteChangesPending.Count > 0)
            {     
                foreach (var chg in remoteChangesPending.GetList())
                {
                    try
                    {
                        DoRemoteChange(chg);
                        remoteChangesPending.RemoveItem(chg);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error in HookUpLocalData x04:", ex, "HookUpLocalData");
                    }
                }
            }
            while (true)
            {
                try
                {
                    if (localChangesPending.Count > 0)
                    {
                        foreach (var chg in localChangesPending.GetList())
                        {
                            try
                            {
                                DoLocalChange(chg);
                                localChangesPending.RemoveItem(chg);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error in HookUpLocalData x02:", ex, "HookUpLocalData");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error in HookUpLocalData x01:", ex, "HookUpLocalData");
                }
            
                Thread.Sleep(15 * 1000);

            }
        }

        /// <summary>
        /// For each sync entity type, it reads every item from both localDataModel and
        /// GetDataModel() and matches them by ID. Items that exist only in the GetDataModel set are
        /// sent as full new-entity changes through DoRemoteChange. For matched items, each
        /// non-calculated, non-reference property that differs is copied onto the localDataModel
        /// item. Both models must be non-null.
        /// </summary>
        void CheckForNotSyncedChanges()
        {
            IDataModel local = localDataModel;
            IDataModel remote = (IDataModel)GetDataModel();
            foreach (var meta in syncEntities)
            {
                var remoteItems = local.GetItems(meta.Key, true);
                var localItems = remote.GetItems(meta.Key, true);
                foreach (var diagnosticItem in localItems)
                {
                    var remoteitem = remoteItems.FirstOrDefault(x => x.ID == diagnosticItem.ID);
                    if (remoteitem == null)
                    {
                        DoRemoteChange(ConvertToNewChange(diagnosticItem));
                    }
                    else
                    {
                        // Property names are the column captions after RemoveIllegalChars, the
                        // same mapping ConvertToNewChange uses.
                        var items = diagnosticItem.MetaEntity.Columns.Where(x => x.Value.IsCalculated == false && x.Value.IsReference == false).Select(x => TypeHelper.RemoveIllegalChars(x.Value.Caption)).ToList();


                        foreach (var item in items)
                        {
                            if (TypeHelper.PropertyExist(remoteitem, item))
                            {
                                object value = TypeHelper.GetProperty(diagnosticItem, item);
                                object valueRemote = TypeHelper.GetProperty(remoteitem, item);
                                // A value counts as changed when only the remote side is non-null,
                                // or when Equals returns false. Two nulls count as equal.
                                if (value == null && valueRemote != null
                                    || value != null && !value.Equals(valueRemote))
                                {
                                    TypeHelper.SetProperty(remoteitem, item, value);
                                    // The item is saved after each differing property, so one item
                                    // can be saved several times.
                                    local.Save(remoteitem);
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a change carrying a full RSEntity snapshot with a new change Id and the entity's
        /// creation time as the change date. Every column gets an RSField entry. References become
        /// Guid lists, other non-calculated values are serialized, and calculated columns are left
        /// without a DataValue.
        /// </summary>
        DataRepositoryShared.Syncronization.ChangeBase ConvertToNewChange(IRSProxyItem item)
        {
            RSEntity entity = new RSEntity();
            entity.BaseTypeId = item.MetaEntity.BaseTypeID;
            entity.CreateDate = RSDateTime.Now;
            entity.Disabled = false;
            entity.EntityTypeId = item.EntityTypeID;
            entity.Id = item.ID;
            entity.Source = item.DataSource;
            entity.FieldData = new Dictionary<Guid, RSField>();
            ChangeBase change = new ChangeBase();
            change.ChangeDate = entity.CreateDate;
            change.EntityInstanceID = item.ID;
            change.EntityTypeID = item.EntityTypeID;
            change.Id = Guid.NewGuid();
            change.NewEntity = entity;
            foreach (var prop in item.MetaEntity.Columns)
            {
                RSField fld = new RSField();
                fld.FieldDefinitionId = prop.Key;

                if (prop.Value.IsReference && !prop.Value.IsCalculated)
                {
                    List<Guid> list = new List<Guid>();
                    if (prop.Value.ManyReference)
                    {
                        var items = TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(prop.Value.Caption));

                        // A null property gives an empty list; a collection holding two items
                        // gives a list of their two IDs.
                        var refitems = (RSReferenceCollectionBase)items;
                        if (refitems != null)
                        {
                            list = new List<Guid>(refitems.Select(x => x.ID).ToList());
                        }

                    }
                    else
                    {
                        var dept = (IRSProxyItem)TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(prop.Value.Caption));
                        if (dept != null)
                        {
                            list.Add(dept.ID);
                        }
                    }
                    fld.DataValue = list;
                }
                else if (!prop.Value.IsCalculated)
                {
                    var value = TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(prop.Value.Caption));
                    fld.DataValue = SerializerHelper.SerializeObject(value);
                }
                entity.FieldData.Add(fld.FieldDefinitionId, fld);
            }

            return change;
        }
        /// <summary>
        /// Runs when the sync client raises a change. Before initialization the change is only
        /// queued; errors are logged, not rethrown.
        /// </summary>
        private void LocalClient_ChangeRecievedEvent(object sender, ChangeRecievedEventArgs e)
        {
            try
            {
                if (initialized)
                {
                    DoRemoteChange(e.Change);
                }
                else
                {
                    remoteChangesPending.AddItem(e.Change);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in localClient_ChangeRecievedEvent:", ex, "LocalClient_ChangeRecievedEvent");
            }


        }

        /// <summary>
        /// Starts at DateTime(0), so the first call to DoRemoteChange or DoLocalChange always
        /// refreshes syncEntities.
        /// </summary>
        DateTime lastUpdated = new DateTime(0);
        private void DoRemoteChange(DataRepositoryShared.Syncronization.ChangeBase change)
        {
            // Refreshes at most once a minute. For example, with lastUpdated at 10:00:00, a change
            // at 10:00:45 (0.75 minutes) reuses the cache, while one at 10:01:00 refreshes it. If
            // GetDataModel returns null, or ToDictionary meets a duplicate DataType ID, the call
            // throws before lastUpdated moves, so the next call tries again.
            var diff = RSDateTime.Now - lastUpdated;
            if (diff.TotalMinutes >= 1)
            {
                var items = ((IDataModel)GetDataModel()).GetItems(new Guid("3f5ed5d8-c6ac-44b1-8daf-f4374a8b2bc4"), true);
                syncEntities = items.Cast<dynamic>().Where(x => x.DataType != null).ToDictionary(x => (Guid)x.DataType.ID);
                lastUpdated = RSDateTime.Now;
            }



            if (syncEntities.ContainsKey(change.EntityTypeID))
            {
                // In this direction, changes without a NewEntity need SyncChanges, while
                // new-entity changes only flag their type whatever the flag says.
                if (change.NewEntity == null && ((dynamic)syncEntities[change.EntityTypeID]).SyncChanges)
                {
                    // The clone carries localClient.ID, so Datastore_ChangeRecievedEvent ignores
                    // it when the data store raises it back.
                    systemManager.DataRepository.DataStore.AddNewChangeDataItem(CloneChange(change));
                }
                else if (change.NewEntity != null && !PythonHost.RemoteNewEntitiesPending.ContainsItem(change.EntityTypeID))
                {
                    // Only the entity type ID is recorded, once per type; the change itself is not
                    // forwarded.
                    PythonHost.RemoteNewEntitiesPending.AddItem(change.EntityTypeID);
                }
            }

        }

        /// <summary>
        /// Drops changes that this client wrote into the data store, so server changes are not sent
        /// back to the server.
        /// </summary>
        private void Datastore_ChangeRecievedEvent(object sender, DataRepositoryShared.Syncronization.ChangeRecievedEventArgs e)
        {
            try
            {
                if (e.Change.SourceClientID != localClient.ID)
                {
                    localChangesPending.AddItem(e.Change);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in datastore_ChangeRecievedEvent:", ex, "Datastore_ChangeRecievedEvent");
            }
        }

        private void DoLocalChange(DataRepositoryShared.Syncronization.ChangeBase change)
        {
            // Checked again because the change was already filtered when it was queued; the
            // refresh rule matches DoRemoteChange.
            if (change.SourceClientID != localClient.ID)
            {
                var diff = RSDateTime.Now - lastUpdated;
                if (diff.TotalMinutes >= 1)
                {
                    var items = ((IDataModel)GetDataModel()).GetItems(new Guid("3f5ed5d8-c6ac-44b1-8daf-f4374a8b2bc4"), true);
                    syncEntities = items.Cast<dynamic>().Where(x => x.DataType != null).ToDictionary(x => (Guid)x.DataType.ID);
                    lastUpdated = RSDateTime.Now;
                }


                // Unlike DoRemoteChange, both branches here require SyncChanges for the type.
                if (syncEntities.ContainsKey(change.EntityTypeID) && ((dynamic)syncEntities[change.EntityTypeID]).SyncChanges)
                {
                    if (change.NewEntity == null && ((dynamic)syncEntities[change.EntityTypeID]).SyncChanges)
                    {
                        // Sent to the server stamped with this client's ID.
                        localClient.AddNewChangeDataItem(CloneChange(change));
                    }
                    else if (change.NewEntity != null && !PythonHost.RemoteNewEntitiesPending.ContainsItem(change.EntityTypeID))
                    {
                        PythonHost.RemoteNewEntitiesPending.AddItem(change.EntityTypeID);
                    }
                }
            }

        }
        /// <summary>
        /// Returns a new instance that has not been initialized; no settings, container or
        /// connection are carried over.
        /// </summary>
        public Library.Data.IComponent Clone()
        {
            return new AggregationManager();
        }
        /// <summary>
        /// The data store is registered before the framework module is created and initialized. The
        /// application and startup module are set before BootFramework runs as currentUser.
        /// </summary>
        public void Initialize(IDataStore store)
        {

            Container.RegisterInstance<IDataStore>(store);
            RSPFrameworkModule module = new RSPFrameworkModule(Container);
            module.Initialize();
            Container.RegisterInstance<IRSProductionApplication>(new AggregationApplication(log));
            ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.StartupModuleID = diagnosticModule;
            module.BootFramework(currentUser);
        }

        /// <summary>
        /// Returns null until IEnvironment is registered and reports FrameworkInitialized. Callers
        /// cast the result directly, so calling them earlier throws NullReferenceException.
        /// </summary>
        public object GetDataModel()
        {
            if (Container != null && Container.IsRegistered<IEnvironment>())
            {
                var test = Container.Resolve<IEnvironment>();

                if (test != null)
                {
                    if (test.FrameworkInitialized)
                        return Container.Resolve<IDataModel>();
                }
            }
            return null;
        }

        /// <summary>
        /// Copies each listed field unchanged except SourceClientID, which becomes localClient.ID.
        /// </summary>
        ChangeBase CloneChange(ChangeBase change)
        {
            return new ChangeBase()
            {
                Id = change.Id,
                ChangeDate = change.ChangeDate,
                EntityInstanceID = change.EntityInstanceID,
                EntityTypeID = change.EntityTypeID,
                NewEntity = change.NewEntity,
                EndPointChange = change.EndPointChange,
                FieldID = change.FieldID,
                Mode = change.Mode,
                ReferenceID = change.ReferenceID,
                Source = change.Source,
                SourceClientID = localClient.ID,
                Value = change.Value,
            };
        }

        #endregion
    }
}
