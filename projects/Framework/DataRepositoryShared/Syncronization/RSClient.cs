/*
 * Keeps a local copy of a hub's definitions and entities in step with the hub and carries this
 * client's own changes to it. StartConnection loads what the storage kept, connects once and
 * starts two background loops: a check-in loop that reconnects, takes in other clients' changes
 * and applies the server's saved or failed answers, and a send loop that sends queued changes in
 * batches. A local change goes from AddNewChangeDataItem into the pending queue, which is stored
 * after every change to it, and leaves it only when ReportSavedChanges confirms it. The same class
 * also holds the hub-side lists: per-client queues of unseen changes and per-source answers.
 * GetCurrentModel loads the full model in three packet rounds before changes are taken in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Data;
using Library.DataRepositoryShared.Syncronization;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// The sync engine behind every client of a hub. StartConnection connects through the
    /// subclass's hub calls and starts two loops: one sends the local changes that wait for the
    /// server, the other checks in, takes the changes other clients made and the server's answers
    /// on our own changes. The changes not yet confirmed by the server are kept in the local
    /// storage so they survive a restart.
    /// </summary>
    public abstract class RSClient : IDataStore
    {
        // ChangeUpdate.EventType: the server saved the change, or failed to.
        const int ChangeSavedEvent = 1;
        const int ChangeSaveFailedEvent = 2;
        /// <summary>
        /// The model is fetched in packets of this many items; a round reporting 2500 items needs 3
        /// packets.
        /// </summary>
        const int PacketSize = 1000;
        /// <summary>
        /// A send round takes at most this many due changes, oldest first; the rest go in later
        /// rounds.
        /// </summary>
        const int MaxChangesPerSend = 500;
        // A change sent but not confirmed within this time is overdue and sent again.
        static readonly TimeSpan OverdueAfter = TimeSpan.FromSeconds(60);

        /// <summary>
        /// May be null, and then SendStatus reports nothing.
        /// </summary>
        readonly IMessenger _messenger;
        /// <summary>
        /// When set, every connected check-in round asks the hub for its time and raises
        /// ServerTimeUpdateEvent with it.
        /// </summary>
        readonly bool _clockSyncEnabled;
        /// <summary>
        /// Local changes not yet confirmed as saved, by change id. Only ReportSavedChanges removes
        /// an entry, and the whole list is written to the storage after each change to it.
        /// </summary>
        readonly ThreadsafeGenericGuidDictionary<ChangeBase> _pendingChanges = new ThreadsafeGenericGuidDictionary<ChangeBase>();
        /// <summary>
        /// Changes from other clients already applied, by id, so one delivered again is not applied
        /// twice; ChangeMergedInModel looks changes up here.
        /// </summary>
        readonly ThreadsafeGenericGuidDictionary<ChangeBase> _recievedChanges = new ThreadsafeGenericGuidDictionary<ChangeBase>();
        /// <summary>
        /// Ids taken in since the last check-in, reported to the hub with the next one; every
        /// access holds a lock on the list.
        /// </summary>
        readonly List<Guid> _seenChanges = new List<Guid>();
        /// <summary>
        /// Manual reset, so once Disconnect sets it, it stays set and both loops leave at their
        /// next wait.
        /// </summary>
        readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto reset: AddNewChangeDataItem sets it to wake the send loop at once, and it clears
        /// itself after releasing that one wait.
        /// </summary>
        readonly AutoResetEvent _changeAddedEvent = new AutoResetEvent(false);
        /// <summary>
        /// May be null; every use checks for that, and then nothing is loaded or stored.
        /// </summary>
        ILocalStorage _storage;
        bool _localOnly;
        /// <summary>
        /// Both sleep times are milliseconds, used as the wait timeout of their loop.
        /// </summary>
        int _updateSleepTime;
        int _sendChangesSleepTime;
        /// <summary>
        /// The server time of the last check-in that got an answer; it starts at default(DateTime)
        /// and is sent with the next check-in.
        /// </summary>
        DateTime _lastChangeUpdate;
        /// <summary>
        /// Null until the first successful connection, so only a later version change raises
        /// ServerVersionChangedEvent.
        /// </summary>
        string _serverVersion;

        protected RSClient(IMessenger messenger, bool clockSyncEnabled)
        {
            _messenger = messenger;
            _clockSyncEnabled = clockSyncEnabled;
            CurrentSettings = new SyncronizationSettings();
            Entities = new ThreadsafeGenericGuidDictionary<RSEntity>();
            Definitions = new ThreadsafeGenericGuidDictionary<RSMetaEntity>();
            DeletedItems = new ThreadsafeGenericGuidDictionary<DateTime>();
        }

        public event ChangeRecieved ChangeRecievedEvent;
        public event ChangeMergedInModel ChangeMergedInModelEvent;
        public event SettingsChanged SettingsChangedEvent;
        public event Connected ConnectedEvent;
        public event ConnectionLost ConnectionLostEvent;
        public virtual event DefinitionModelReset DefinitionModelResetEvent;
        public virtual event DataModelReset DataModelResetEvent;
        public event ServerTimeUpdate ServerTimeUpdateEvent;
        public event PostInitLoadComplete PostInitLoadCompleteEvent;
        public event PreInitLoadComplete PreInitLoadCompleteEvent;
        public event EntityPackageRecieved EntityPackageRecievedEvent;
        public event ServerVersionChanged ServerVersionChangedEvent;

        /// <summary>
        /// Set by StartConnection and stamped as the source of local changes that have none.
        /// </summary>
        public Guid ID { get; protected set; }
        public long InstallationID { get; set; }
        public SyncronizationSettings CurrentSettings { get; set; }
        public ThreadsafeGenericGuidDictionary<RSEntity> Entities { get; set; }
        public ThreadsafeGenericGuidDictionary<RSMetaEntity> Definitions { get; set; }
        public ThreadsafeGenericGuidDictionary<DateTime> DeletedItems { get; set; }
        /// <summary>
        /// Both counters are recomputed from the pending queue by UpdateCounters; error changes are
        /// counted only in the second.
        /// </summary>
        public long NumberOfPendingChanges { get; set; }
        public long NumberOfErrorChanges { get; set; }
        /// <summary>
        /// Changed by SetConnectionActive, apart from Disconnect, which clears it without raising
        /// ConnectionLostEvent.
        /// </summary>
        public bool ConnectionActive { get; private set; }
        public bool InitializeOnPreInit { get; set; }
        public bool IsMainHub { get; set; }
        public bool SSLEnabled { get; set; }
        public bool UseTCP { get; set; }
        public Guid DataSourceID { get; set; }
        /// <summary>
        /// Null until StartConnection, which creates it from the server URL.
        /// </summary>
        public RSHubConnection Hub { get; private set; }

        /// <summary>
        /// Changes from the hub are taken in once this is set: after the whole model is loaded,
        /// or by the owner when it works on a model of its own.
        /// </summary>
        public bool RecieveChanges { get; set; }

        /// <summary>
        /// Set when GetCurrentModel gets past its first round, even if a later round failed.
        /// </summary>
        public bool IsPostInitCompleted { get; private set; }

        /// <summary>
        /// Entity types as this client knows them, mapped to the type they are composed of on the
        /// hub (and back), for hubs that replicate a sub model.
        /// </summary>
        public Dictionary<Guid, Guid> CompositionFromEntityType { get; } = new Dictionary<Guid, Guid>();
        public Dictionary<Guid, Guid> EntityTypeFromComposition { get; } = new Dictionary<Guid, Guid>();

        #region The hub, as each transport reaches it

        /// <summary>
        /// Each transport subclass implements these calls. Those made by TryConnect, the check-in
        /// and send rounds and GetCurrentModel have their exceptions caught and logged there.
        /// </summary>
        public abstract bool ConnectToHub(RSHubConnection Hub);
        public abstract SyncronizationSettings GetCurrentSettingsFromHub(RSHubConnection Hub, long InstallationID);
        public abstract List<RSMetaEntity> GetDefinitionsFromHub(RSHubConnection Hub);
        public abstract List<RSMetaEntity> GetZippedDefinitionsFromHub(RSHubConnection Hub);
        public abstract List<RSEntity> GetModelPackage(RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID);
        /// <summary>
        /// LoadModelRound waits for the returned tasks of one round together.
        /// </summary>
        public abstract Task GetZippedModelPackage(RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID, long NumberOfPackets, DateTime SessionStart, DateTime PacketStart);
        public abstract long GetModelSize(RSHubConnection Hub, int LoadType, Guid LoadSessionID, Guid ModuleID);
        public abstract Guid AuthenticateUserOnHub(RSHubConnection Hub, string UserName, string Password);
        /// <summary>
        /// A null answer means nothing is taken in, and the seen ids are reported again next time.
        /// </summary>
        public abstract CheckInMessage SendCheckInMessageToHub(RSHubConnection Hub, DateTime LastChangeUpdate, List<Guid> SeenChanges);
        public abstract bool SendNewChangeToHub(RSHubConnection Hub, List<ChangeBase> changes);
        public abstract bool SendChangeRecievedToHub(RSHubConnection Hub, Guid RecievedChangeID);
        public abstract DateTime SendGetServerTimeMessageToHub(RSHubConnection Hub);
        public abstract void SendDisconnectMessageToHub(RSHubConnection Hub);
        public abstract void SendRequestDataModelResetToHub(RSHubConnection Hub);
        public abstract void SendRequestDefinitionModelResetToHub(RSHubConnection Hub);
        public abstract void SendResetChangesOnClientToHub(RSHubConnection Hub);
        public abstract int GetWebInterfaceVersion(RSHubConnection Hub);
        public abstract string GetVersion(RSHubConnection hub);
        public abstract void LogMessage(LogItemType type, string msg, [CallerMemberName] string section = "");
        public abstract void LogMessage(LogItemType type, Exception ex, [CallerMemberName] string section = "");

        #endregion

        /// <summary>
        /// StartConnection calls this after setting ID, Hub and the sleep times but before reading
        /// the storage.
        /// </summary>
        public virtual void Initialize(long InstallationID)
        {
            this.InstallationID = InstallationID;
        }

        /// <summary>
        /// Takes the settings and the changes left unsent from the storage, connects to the hub
        /// at once (ConnectionActive tells the caller whether that worked) and starts the loops,
        /// which keep trying to connect while the hub is away. In local-only mode nothing is
        /// connected or sent.
        /// </summary>
        public void StartConnection(Guid ClientID, long InstallationID, string ServerURL, ILocalStorage storage, int UpdateSleepTime = 10000, bool useTCP = false, int SendChangesSleepTime = 2000, long? dataSourceID = null, bool localOnly = false, bool masterLocalModel = false)
        {
            ID = ClientID;
            this.InstallationID = InstallationID;
            UseTCP = useTCP;
            _storage = storage;
            _localOnly = localOnly;
            _updateSleepTime = UpdateSleepTime;
            _sendChangesSleepTime = SendChangesSleepTime;
            // Each call creates a new connection object for the given URL.
            Hub = new RSHubConnection() { URL = ServerURL };
            Initialize(InstallationID);

            if (_storage != null)
            {
                var settings = _storage.LoadSettings();
                if (settings != null)
                    CurrentSettings = settings;
                // Unsent changes go back into the queue with their stored flags; one marked as
                // sent waits until it is overdue, and one with a save error is not sent.
                foreach (var change in _storage.LoadNotSaveChanges() ?? new List<ChangeBase>())
                    _pendingChanges.AddItem(change.Id, change);
                // Definitions are replaced as a whole, while stored entities are added onto those
                // already held.
                SetCurrentDefinitions(_storage.LoadDefinitions() ?? new List<RSMetaEntity>());
                foreach (var entity in _storage.LoadEntities() ?? new List<RSEntity>())
                    Entities.AddItem(entity.Id, entity);
            }
            // The installation passed here is kept, whatever the stored settings said.
            CurrentSettings.InstallationID = InstallationID;
            // Counters are computed from the loaded queue before the first status message.
            UpdateCounters();
            // Local only: no connection and no loops, so ConnectionActive stays false and one
            // status message is sent.
            if (_localOnly)
            {
                SendStatus();
                return;
            }

            // Cleared so that loops started after an earlier Disconnect do not leave at once.
            _stopEvent.Reset();
            // One attempt is made here before returning, so the caller can read ConnectionActive
            // right away.
            TryConnect();
            // The check-in loop wakes only on its timeout, while the send loop also wakes on a new
            // change. The sleep time is read again before every wait.
            StartLoop(CheckInRound, () => _updateSleepTime, null);
            StartLoop(SendChangesRound, () => _sendChangesSleepTime, _changeAddedEvent);
        }

        /// <summary>
        /// Runs the round on a background thread after each wait that ends by timeout or wake-up,
        /// so the first round comes one wait after the start. An exception is logged and the loop
        /// goes on.
        /// </summary>
        void StartLoop(Action round, Func<int> sleepTime, WaitHandle wakeUp)
        {
            var thread = new Thread(() =>
            {
                // The stop event is at index 0: WaitAny then returns 0 only for it, and if both
                // are signalled it returns the lowest index, so stopping wins.
                var handles = wakeUp == null ? new WaitHandle[] { _stopEvent } : new WaitHandle[] { _stopEvent, wakeUp };
                while (WaitHandle.WaitAny(handles, sleepTime()) != 0)
                {
                    try
                    {
                        round();
                    }
                    catch (Exception ex)
                    {
                        LogMessage(LogItemType.UnhandledException, ex, "RSClient");
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Any exception counts as a failed attempt. SetConnectionActive runs on every attempt, so
        /// a failure is logged each time.
        /// </summary>
        bool TryConnect()
        {
            bool connected = false;
            try
            {
                connected = ConnectToHub(Hub);
                if (connected)
                {
                    ReadSettingsFromHub();
                    var version = GetVersion(Hub);
                    // The first successful connection only records the version; later ones compare
                    // against it.
                    if (_serverVersion != null && version != _serverVersion)
                        ServerVersionChangedEvent?.Invoke(this, new ServerVersionChangedEventArgs() { PreviousVersion = _serverVersion, NewVersion = version });
                    _serverVersion = version;
                }
            }
            catch (Exception ex)
            {
                LogMessage(LogItemType.ConnectionMessage, ex, "Connection");
                connected = false;
            }
            SetConnectionActive(connected);
            return connected;
        }

        /// <summary>
        /// Logs a message on every call that reports no connection. The Connected or ConnectionLost
        /// event is raised only on a change of state, so the first successful connect raises
        /// ConnectedEvent and repeated failures raise ConnectionLostEvent once.
        /// </summary>
        void SetConnectionActive(bool active)
        {
            bool changed = active != ConnectionActive;
            ConnectionActive = active;
            if (!active)
                LogMessage(LogItemType.ConnectionMessage, "No connection to the server " + Hub.URL, "Connection");
            if (changed && active)
                ConnectedEvent?.Invoke(this, new ConnectedEventArgs() { Hub = Hub });
            else if (changed)
                ConnectionLostEvent?.Invoke(this, new ConnectionLostEventArgs() { Hub = Hub });
        }

        /// <summary>
        /// A model id on the hub that differs from the one stored means the hub's model was reset:
        /// the stored model is cleared and the reset events are raised.
        /// </summary>
        void ReadSettingsFromHub()
        {
            var settings = GetCurrentSettingsFromHub(Hub, InstallationID);
            // With no settings from the hub, the current ones stay and no event is raised.
            if (settings == null)
                return;
            // A stored model id that is null, as on a first run, never counts as a reset; a known
            // id that differs from the hub's, including a null there, clears that part of the
            // storage.
            var known = CurrentSettings.CurrentModel ?? new CurrentModelSettings();
            var current = settings.CurrentModel ?? new CurrentModelSettings();
            if (known.CurrentDefinitionModelID != null && known.CurrentDefinitionModelID != current.CurrentDefinitionModelID)
            {
                _storage?.ClearDefinitionModel();
                DefinitionModelResetEvent?.Invoke(this, new DefinitionModelResetEventArgs());
            }
            if (known.CurrentEntityModelID != null && known.CurrentEntityModelID != current.CurrentEntityModelID)
            {
                _storage?.ClearDataModel();
                DataModelResetEvent?.Invoke(this, new DataModelResetEventArgs());
            }
            // The hub's settings are kept, stored and announced on every successful connect, even
            // when unchanged.
            CurrentSettings = settings;
            _storage?.SaveSettings(settings);
            SettingsChangedEvent?.Invoke(this, new SettingsChangedEventArgs() { NewSettings = settings });
        }

        void CheckInRound()
        {
            // While disconnected, each round first tries to reconnect; if that fails, only the
            // status is sent.
            if (!ConnectionActive && !TryConnect())
            {
                SendStatus();
                return;
            }
            try
            {
                if (_clockSyncEnabled)
                    ServerTimeUpdateEvent?.Invoke(this, new ServerTimeUpdateEventArgs() { ServerTime = SendGetServerTimeMessageToHub(Hub) });
                // Before RecieveChanges is set, only the connection and the server time are kept
                // up.
                if (RecieveChanges)
                    CheckIn();
            }
            catch (Exception ex)
            {
                // A failed time request or check-in marks the connection lost; the send loop then
                // waits, and the next check-in round reconnects.
                LogMessage(LogItemType.ConnectionMessage, ex, "CheckIn");
                SetConnectionActive(false);
            }
            SendStatus();
        }

        /// <summary>
        /// Reports the changes taken since the last check-in as seen, takes the new ones (each
        /// once) and the server's answers on our own.
        /// </summary>
        void CheckIn()
        {
            // A copy is taken under the lock so that the hub call runs without holding it.
            List<Guid> seen;
            lock (_seenChanges)
                seen = _seenChanges.ToList();
            var message = SendCheckInMessageToHub(Hub, _lastChangeUpdate, seen);
            if (message == null)
                return;
            // Only the ids sent in this message are removed, so if the call throws or returns null
            // they are reported again.
            lock (_seenChanges)
                _seenChanges.RemoveAll(seen.Contains);
            // The server's own time is used for the next check-in; the local time is used only
            // when the server sent none.
            _lastChangeUpdate = message.ServerTime != default(DateTime) ? message.ServerTime : RSDateTime.Now;

            // Every delivered id is marked seen, even one already applied, so the hub is told
            // about it and stops sending it again.
            foreach (var change in message.NotSeenChanges ?? new List<ChangeBase>())
            {
                lock (_seenChanges)
                    _seenChanges.Add(change.Id);
                if (_recievedChanges.ContainsKey(change.Id))
                    continue;
                _recievedChanges.AddItem(change.Id, change);
                ApplyToEntities(change);
                ChangeRecievedEvent?.Invoke(this, new ChangeRecievedEventArgs() { Change = change });
            }
            foreach (var update in message.ChangeUpdates ?? new List<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>())
            {
                // Answers with any other event type are ignored.
                if (update.EventType == ChangeSavedEvent)
                    ReportSavedChanges(new List<Guid>() { update.ChangeID });
                else if (update.EventType == ChangeSaveFailedEvent)
                    ReportSaveChangesFailed(new List<Guid>() { update.ChangeID }, update.Message);
            }
        }

        /// <summary>
        /// Sends, oldest first, the changes that were never sent or are overdue; failed changes
        /// wait until they are added again.
        /// </summary>
        void SendChangesRound()
        {
            // While disconnected, queued changes just wait; nothing is marked as sent.
            if (!ConnectionActive)
                return;
            var now = RSDateTime.Now;
            // A change that has never been sent is due at once. One sent at 10:00:00 with no
            // answer is not due at 10:00:59 but is again at 10:01:01, more than a minute later.
            // Changes with a save error are never due.
            var due = _pendingChanges.GetList()
                .Where(x => !x.SaveError && (!x.SentToServer || now - x.SentToServerDate > OverdueAfter))
                .OrderBy(x => x.ChangeDate).Take(MaxChangesPerSend).ToList();
            if (due.Count == 0)
                return;
            try
            {
                // If the hub declines, nothing is marked, so the same changes go out on the next
                // round while the connection stays up.
                if (!SendNewChangeToHub(Hub, due))
                    return;
            }
            catch (Exception ex)
            {
                LogMessage(LogItemType.ConnectionMessage, ex, "SendChanges");
                SetConnectionActive(false);
                return;
            }
            // Changes are marked only after the hub took them; the time used is the one taken
            // before the send, and the flags are stored so they survive a restart.
            foreach (var change in due)
            {
                change.SentToServer = true;
                change.SentToServerDate = now;
            }
            SavePendingChanges();
        }

        /// <summary>
        /// A disabled new entity is removed and given a deletion time. Any other new entity is
        /// added. A plain field change with Mode None on a known entity creates the field if
        /// missing and sets its value. Other reference modes and unknown entities leave Entities
        /// unchanged.
        /// </summary>
        void ApplyToEntities(ChangeBase change)
        {
            if (change.NewEntity != null && change.NewEntity.Disabled)
            {
                Entities.RemoveItem(change.NewEntity.Id);
                DeletedItems.AddItem(change.NewEntity.Id, RSDateTime.Now);
            }
            else if (change.NewEntity != null)
                Entities.AddItem(change.NewEntity.Id, change.NewEntity);
            else if (change.Mode == ReferenceChangeMode.None && Entities.ContainsKey(change.EntityInstanceID))
            {
                var entity = Entities.GetItem(change.EntityInstanceID);
                if (!entity.FieldData.ContainsKey(change.FieldID))
                    entity.FieldData[change.FieldID] = new RSField() { FieldDefinitionId = change.FieldID };
                entity.FieldData[change.FieldID].DataValue = change.Value;
            }
        }

        /// <summary>
        /// Queues a change made here for the server (stamped with this client as its source) and
        /// stores the queue.
        /// </summary>
        public void AddNewChangeDataItem(ChangeBase change)
        {
            if (change.Id == Guid.Empty)
                change.Id = Guid.NewGuid();
            if (change.SourceClientID == Guid.Empty)
                change.SourceClientID = ID;
            if (change.ChangeDate == default(DateTime))
                change.ChangeDate = RSDateTime.Now;
            // Applied to the local entities first, so in local-only mode the change still shows
            // here although it is never queued.
            ApplyToEntities(change);
            if (_localOnly)
                return;
            // Clearing SaveError brings a change that failed before back into the send filter.
            change.Pending = true;
            change.SaveError = false;
            _pendingChanges.AddItem(change.Id, change);
            SavePendingChanges();
            // Wakes the send loop instead of waiting for its sleep time.
            _changeAddedEvent.Set();
        }

        /// <summary>
        /// Serves both sides: on the hub, an answer is queued for the client the change came from;
        /// on the client, the change leaves the pending queue. Unknown ids are skipped, and the
        /// queue is stored once at the end.
        /// </summary>
        public void ReportSavedChanges(List<Guid> ChangeGuids)
        {
            foreach (var id in ChangeGuids)
            {
                var taken = CurrentChanges.GetItem(id);
                if (taken != null)
                {
                    taken.Saved = true;
                    AddChangeUpdate(SavedChangesDictionary, taken, ChangeSavedEvent, null);
                }
                var change = _pendingChanges.GetItem(id);
                if (change == null)
                    continue;
                change.Saved = true;
                change.Pending = false;
                change.SavedDate = RSDateTime.Now;
                _pendingChanges.RemoveItem(id);
            }
            SavePendingChanges();
        }

        /// <summary>
        /// Failed changes stay queued with their message, count as error changes and are left out
        /// of sending and of the overdue status.
        /// </summary>
        public void ReportSaveChangesFailed(List<Guid> ChangeGuids, string Message)
        {
            foreach (var taken in CurrentChanges.GetItems(ChangeGuids).Where(x => x != null))
                AddChangeUpdate(SavedChangesErrorDictionary, taken, ChangeSaveFailedEvent, Message);
            foreach (var change in _pendingChanges.GetItems(ChangeGuids).Where(x => x != null))
            {
                change.SaveError = true;
                change.ErrorMessage = Message;
                change.LastSaveAttempt = RSDateTime.Now;
                LogMessage(LogItemType.Error, "Change " + change.Id + " was not saved: " + Message, "ReportSaveChangesFailed");
            }
            SavePendingChanges();
        }

        /// <summary>
        /// Counters are refreshed before every write, so the status always matches the stored
        /// queue.
        /// </summary>
        void SavePendingChanges()
        {
            UpdateCounters();
            _storage?.SaveNotSentChanges(_pendingChanges.GetList());
        }

        void UpdateCounters()
        {
            var changes = _pendingChanges.GetList();
            NumberOfPendingChanges = changes.Count(x => !x.SaveError);
            NumberOfErrorChanges = changes.Count(x => x.SaveError);
        }

        /// <summary>
        /// Overdue time counts from the change date, not from sending: a change made 90 seconds ago
        /// counts as overdue with a delay of 90 seconds. With none overdue, the longest delay is
        /// reported as 0.
        /// </summary>
        void SendStatus()
        {
            if (_messenger == null)
                return;
            var now = RSDateTime.Now;
            var overdue = _pendingChanges.GetList().Where(x => !x.SaveError && now - x.ChangeDate > OverdueAfter).ToList();
            _messenger.Send(new SyncStatusMessage()
            {
                LocalOnly = _localOnly,
                ConnectionActive = ConnectionActive,
                NumberOfPendingChanges = NumberOfPendingChanges,
                NumberOfErrorChanges = NumberOfErrorChanges,
                NumberOfOverdueChanges = overdue.Count,
                LongestChangeDelaySeconds = overdue.Count == 0 ? 0 : (long)overdue.Max(x => (now - x.ChangeDate).TotalSeconds)
            });
        }

        #region The hub's side: the changes of the clients that check in here

        /// <summary>The changes taken in from the clients, by id.</summary>
        public ThreadsafeGenericGuidDictionary<ChangeBase> CurrentChanges { get; } = new ThreadsafeGenericGuidDictionary<ChangeBase>();

        /// <summary>Per registered client, the changes it has not seen yet.</summary>
        public ThreadsafeGenericGuidDictionary<ThreadsafeGenericGuidDictionary<ChangeBase>> ClientSyncChangeList { get; } = new ThreadsafeGenericGuidDictionary<ThreadsafeGenericGuidDictionary<ChangeBase>>();

        public ThreadsafeGenericGuidDictionary<RSClientConnection> KnownClients { get; } = new ThreadsafeGenericGuidDictionary<RSClientConnection>();

        /// <summary>Per source client, the answers on its changes: saved, or failed to save.</summary>
        public ThreadsafeGenericGuidDictionary<ThreadsafeGenericList<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>> SavedChangesDictionary { get; } = new ThreadsafeGenericGuidDictionary<ThreadsafeGenericList<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>>();
        public ThreadsafeGenericGuidDictionary<ThreadsafeGenericList<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>> SavedChangesErrorDictionary { get; } = new ThreadsafeGenericGuidDictionary<ThreadsafeGenericList<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>>();

        /// <summary>
        /// When set, the changes taken in are handed on for saving (ChangeRecievedEvent) and the
        /// outcome reported back to the client they came from.
        /// </summary>
        public bool SaveChangeData { get; set; }

        /// <summary>
        /// Registering an already known client keeps its queue of unseen changes and replaces its
        /// connection entry.
        /// </summary>
        public void RegisterClient(Guid ClientID, string Name, long InstallationID)
        {
            KnownClients.AddItem(ClientID, new RSClientConnection() { ID = ClientID, Name = Name });
            if (!ClientSyncChangeList.ContainsKey(ClientID))
                ClientSyncChangeList.AddItem(ClientID, new ThreadsafeGenericGuidDictionary<ChangeBase>());
        }

        /// <summary>
        /// The client's queue goes with it, so changes it had not yet seen are dropped.
        /// </summary>
        public void DisconnectClient(Guid ClientID)
        {
            KnownClients.RemoveItem(ClientID);
            ClientSyncChangeList.RemoveItem(ClientID);
        }

        /// <summary>
        /// Takes in a change of a client: kept, queued for every other registered client, applied
        /// to the entities and, with SaveChangeData, handed on for saving.
        /// </summary>
        public void AddChangeDataItem(ChangeBase change)
        {
            CurrentChanges.AddItem(change.Id, change);
            // Queued for each registered client except the source. With A, B and C registered, a
            // change from A goes to B and C, so A never gets its own change back.
            foreach (var client in ClientSyncChangeList.GetIndexes().Where(x => x != change.SourceClientID))
                ClientSyncChangeList.GetItem(client).AddItem(change.Id, change);
            ApplyToEntities(change);
            if (SaveChangeData)
                ChangeRecievedEvent?.Invoke(this, new ChangeRecievedEventArgs() { Change = change });
        }

        /// <summary>A client has seen a change: it is no longer queued for it.</summary>
        public void AddChangeDataClientRecieved(Guid ChangeID, Guid ClientID)
        {
            // An unknown client is ignored.
            if (ClientSyncChangeList.ContainsKey(ClientID))
                ClientSyncChangeList.GetItem(ClientID).RemoveItem(ChangeID);
        }

        /// <summary>
        /// The list for the source client is created on its first answer; each answer carries the
        /// change id, the event type, the time and the message.
        /// </summary>
        void AddChangeUpdate(ThreadsafeGenericGuidDictionary<ThreadsafeGenericList<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>> updates, ChangeBase change, int eventType, string message)
        {
            if (!updates.ContainsKey(change.SourceClientID))
                updates.AddItem(change.SourceClientID, new ThreadsafeGenericList<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>());
            updates.GetItem(change.SourceClientID).AddItem(new Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate() { ChangeID = change.Id, EventType = eventType, EventDate = RSDateTime.Now, Message = message });
        }

        #endregion

        /// <summary>
        /// Returns the local pending queue, not the hub-side CurrentChanges.
        /// </summary>
        public List<ChangeBase> GetCurrentChanges()
        {
            return _pendingChanges.GetList();
        }

        public void ChangeMergedInModel(Guid ChangeID)
        {
            // Only changes taken in by check-in can be marked as merged; any other id is ignored.
            var change = _recievedChanges.GetItem(ChangeID);
            if (change == null)
                return;
            change.SavedToModelDate = RSDateTime.Now;
            ChangeMergedInModelEvent?.Invoke(this, new ChangeMergedInModelEventArgs() { Change = change });
        }

        /// <summary>
        /// Loads the definitions and then the model for a module from the hub in three rounds:
        /// the start-up items (then PreInitLoadComplete), the rest and the large objects (then
        /// PostInitLoadComplete, after which changes are taken in). The packets arrive through
        /// EntityPackageRecievedEvent.
        /// </summary>
        public void GetCurrentModel(Guid ModuleID)
        {
            // One session id and start time are shared by all three rounds, so the hub can treat
            // them as one load.
            var sessionID = Guid.NewGuid();
            var sessionStart = RSDateTime.Now;
            try
            {
                // Definitions are replaced and stored before round 0. If that or round 0 fails,
                // PreInitLoadCompleteEvent carries the error and rounds 1 and 2 do not run.
                SetCurrentDefinitions(GetZippedDefinitionsFromHub(Hub));
                _storage?.SaveDefinitions(GetCurrentDefinitions());
                LoadModelRound(0, sessionID, ModuleID, sessionStart);
            }
            catch (Exception ex)
            {
                LogMessage(LogItemType.Error, ex, "GetCurrentModel");
                PreInitLoadCompleteEvent?.Invoke(this, new PreInitLoadCompleteEventArgs() { Error = ex });
                return;
            }
            PreInitLoadCompleteEvent?.Invoke(this, new PreInitLoadCompleteEventArgs());
            Exception error = null;
            try
            {
                // A failure in round 1 skips round 2, but the load still completes and changes are
                // taken in from then on.
                LoadModelRound(1, sessionID, ModuleID, sessionStart);
                LoadModelRound(2, sessionID, ModuleID, sessionStart);
            }
            catch (Exception ex)
            {
                LogMessage(LogItemType.Error, ex, "GetCurrentModel");
                error = ex;
            }
            IsPostInitCompleted = true;
            RecieveChanges = true;
            PostInitLoadCompleteEvent?.Invoke(this, new PostInitLoadCompleteEventArgs() { Error = error });
        }

        void LoadModelRound(int loadType, Guid sessionID, Guid moduleID, DateTime sessionStart)
        {
            long size = GetModelSize(Hub, loadType, sessionID, moduleID);
            // Rounds up: a size of 2500 gives (2500 + 999) / 1000 = 3 packets, while a size of 0
            // gives none, so no task is started.
            long packets = (size + PacketSize - 1) / PacketSize;
            var start = RSDateTime.Now;
            var tasks = new List<Task>();
            for (int packet = 0; packet < packets; packet++)
                tasks.Add(GetZippedModelPackage(Hub, packet, PacketSize, loadType, sessionID, moduleID, packets, sessionStart, start));
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Called by the transport for each packet of the model it has read.
        /// </summary>
        protected void SendEntityPacketRecievedEvent(EntityPackageRecievedEventArgs args)
        {
            // Entities of each packet go into the model and the storage as the packet arrives.
            foreach (var entity in args.RecievedEntities)
                Entities.AddItem(entity.Id, entity);
            _storage?.SaveNewEntities(args.RecievedEntities);
            EntityPackageRecievedEvent?.Invoke(this, args);
        }

        public List<RSMetaEntity> GetCurrentDefinitions()
        {
            return Definitions.GetList();
        }

        public void SetCurrentDefinitions(List<RSMetaEntity> MetaEntities)
        {
            // For duplicate ids, the last definition in the list is kept; the same rule applies to
            // entities in SetCurrentModel.
            Definitions.SetDictionary(MetaEntities.GroupBy(x => x.ID).ToDictionary(x => x.Key, x => x.Last()));
        }

        public void SetCurrentModel(List<RSEntity> Entities)
        {
            this.Entities.SetDictionary(Entities.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.Last()));
        }

        public Guid AuthenticateUser(string UserName, string Password)
        {
            return AuthenticateUserOnHub(Hub, UserName, Password);
        }

        public Guid? GetCurrentEntityModelID()
        {
            // Null until the hub's settings carry model ids.
            return CurrentSettings.CurrentModel?.CurrentEntityModelID;
        }

        public Guid? GetCurrentDefinitionModelID()
        {
            return CurrentSettings.CurrentModel?.CurrentDefinitionModelID;
        }

        public string GetVersion()
        {
            return GetVersion(Hub);
        }

        /// <summary>
        /// Stops the loops, tells the hub and keeps the unsent changes in the storage.
        /// </summary>
        public virtual void Disconnect()
        {
            // Set first so both loops leave at their next wait; a round already running still
            // finishes.
            _stopEvent.Set();
            if (ConnectionActive)
            {
                try
                {
                    SendDisconnectMessageToHub(Hub);
                }
                catch (Exception ex)
                {
                    LogMessage(LogItemType.ConnectionMessage, ex, "Disconnect");
                }
            }
            ConnectionActive = false;
            // The queue is stored again, so unsent changes are loaded by the next StartConnection.
            SavePendingChanges();
        }
    }
}
