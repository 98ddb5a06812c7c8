/*
 * The hub's side of the sync service contract: it takes changes from clients (one at a time, in
 * batches sorted by date, or as proto changes converted first), logs users in, answers each client
 * check-in with its pending changes and saved-change reports, and starts the HTTP and HTTPS hosts.
 * Per-client state such as ClientSyncChangeList, SavedChangesDictionary and CurrentChanges comes
 * from RSClient, while loadSessionCache is shared with GetCurrentModelFromCache and
 * AddEntityToCachedModel. Most service calls first call ControlServerStatus and then refuse or
 * return nothing while RecieveChanges is false.
 */
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.Data;
using Library.Data.Interfaces;
using Library.DataRepositoryShared;
using Library.DataRepositoryShared.Syncronization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;

namespace Library.Syncronization
{
    using Library.Data.Interfaces;

    public partial class RSWCFHub : RSClient, IRSProductionSystemService, IPolicyRetriever, IRSProductionSystemRestFulDataService
    {
        #region Private Fields

        ServiceHost hostService;
        ALNEVIO.RSProduction.Framework.Infrastructure.Log log;
        /// <summary>
        /// The most new-entity changes one check-in message carries; when a client has more
        /// pending, only this many go out and its field changes wait for a later check-in.
        /// </summary>
        public int MaxEntitiesToSend = 200;
        /// <summary>
        /// The most changes in all one check-in message carries, used only while the new-entity
        /// changes stay within MaxEntitiesToSend.
        /// </summary>
        public int MaxFieldChangesToSend = 1000;
        /// <summary>
        /// The time of each client's last successful check-in, keyed by client ID and overwritten
        /// on every check-in.
        /// </summary>
        private ThreadsafeGenericGuidDictionary<ClientCheckInItem> clientCheckInCollection = new ThreadsafeGenericGuidDictionary<ClientCheckInItem>();
        /// <summary>
        /// Each of these semaphores lets at most ten holders in at once.
        /// </summary>
        Semaphore definitionSemaphore = new Semaphore(10, 10);
        Semaphore getModelPackage = new Semaphore(10, 10);
        Semaphore getZippedModelPackage = new Semaphore(10, 10);
        DateTime lastSuccesfulTimeSync = DateTime.MinValue;
        /// <summary>
        /// Keyed by module ID: the per-phase item lists GetCurrentModelFromCache builds for that
        /// module's load session.
        /// </summary>
        private ThreadsafeGenericGuidDictionary<LoadSessionCacheItem> loadSessionCache = new ThreadsafeGenericGuidDictionary<LoadSessionCacheItem>();
        /// <summary>
        /// The lock object AddEntityToCachedModel takes while it appends to the cached lists.
        /// </summary>
        string modelLock = "model";
        Semaphore modelSizeRequestLimit = new Semaphore(10, 10);
        List<Guid> preloadTypes = new List<Guid>() { global::DataRepositoryShared.RSEntityTypes.RSEntityDefinition, global::DataRepositoryShared.RSEntityTypes.RSFieldDefinition, global::DataRepositoryShared.RSEntityTypes.RSMethodDefinition, global::DataRepositoryShared.RSEntityTypes.RSMethodParameterDefinition, global::DataRepositoryShared.RSEntityTypes.RSProducingUnit };
        ALNEVIO.RSProduction.Framework.SerializeHelper serializeHelper = new ALNEVIO.RSProduction.Framework.SerializeHelper();
        bool serverStarted = false;
        Semaphore zippedDefinitionSemaphore = new Semaphore(10, 10);

        #endregion Private Fields

        #region Public Constructors

        public RSWCFHub(ALNEVIO.RSProduction.Framework.Infrastructure.IMessenger messenger) : base(messenger, true)
        {
            log = new ALNEVIO.RSProduction.Framework.Infrastructure.Log();
        }

        #endregion Public Constructors

        #region Public Events

        public override event DataModelReset DataModelResetEvent;

        public override event DefinitionModelReset DefinitionModelResetEvent;

        #endregion Public Events

        #region Public Properties

        public static RSWCFHub Current { get; set; }

        /// <summary>
        /// If no certificate is specified no https service will be started.
        /// </summary>
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// Disables the check of the client version.
        /// </summary>
        public bool ClientLoginVersionCheckDisabled
        {
            get
            {
                // The flag is true while the installation runs a version other than its assigned
                // one; otherwise it comes from the configuration item below, and any exception, a
                // missing data model or a missing item yields false.
                try
                {
                    var dm = GetDataModel();
                    if (dm != null)
                    {
                        //check if we are running a beta
                        if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Installation.CurrentVersion != ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Installation.AssignedVersion) return true;

                        // The item is read as dynamic, so a missing member throws and the catch
                        // turns that into false.
                        dynamic config = dm.GetItem(new Guid("b4dba4ea-ff78-49eb-9891-ad1184b5a86e"));
                        if (config != null)
                            return config.ClientLoginVersionCheckDisabled;
                    }
                }
                catch
                {
                }
                return false;
            }
        }

        public ISystemManager CurrentSystem { get; set; }

        public IDataRepository DataRepository { get; set; }

        /// <summary>
        /// Disables the certifcate validation (that the client certificate is trusted). The client certificate needs to fulfill:
        /// [] Not be expired
        /// [] has a valid signature.
        /// </summary>
        public bool DisableCertificateValidation { get; set; }

        /// <summary>
        /// Diables the http fallback if the https service is listening. The https server will listen to the port number set in the platform dm asset port number setting. The http service will listen to that port number + 1.
        /// </summary>
        public bool DisableHTTPFallback { get; set; }

        public bool ForceSetSystemClock { get; set; }

        public int PortNumber { get; set; }

        public string TimeServerURL { get; set; }

        public IUserManager UserManager { get; set; }

        public bool UseTimeServer { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Appends one entity from the data model to the phase 0 list of every cached load session
        /// that has built phase 0, so later calls for those modules return it too; sessions without
        /// phase 0 pick it up when they build it. The item goes at the end, after the ID-sorted
        /// items. An unknown ID adds nothing, and exceptions are logged, not thrown.
        /// </summary>
        public void AddEntityToCachedModel(Guid proxyItemId)
        {
            lock (modelLock)
            {
                try
                {
                    var item = GetDataModel().GetItem(proxyItemId);
                    if (item != null)
                    {
                        foreach (var lsc in loadSessionCache.GetList())
                            if (lsc.LoadTypeCache.ContainsKey(0))
                            {
                                lsc.LoadTypeCache[0].Add(item);
                            }
                    }
                }
                catch (Exception e)
                {
                    log.SevereUnhandledException("Unhandled exception when trying to add entity to loadsession", e, "AddEntityToCachedModel");
                }
            }
        }

        /// <summary>
        /// A change is taken when its source is this hub's own ID, or when CurrentChanges does not
        /// hold its ID yet and RecieveChanges is set; the method returns true in every case that
        /// does not throw.
        /// </summary>
        public bool AddNewChangeItem(global::DataRepositoryShared.Syncronization.ChangeBase newChange, long installationID)
        {
            bool newOrAcceptedChange = newChange.SourceClientID == ID || (CurrentChanges.GetItem(newChange.Id) == null && RecieveChanges);
            //if its a new changes that we havent seen before or that the source was from this client (this can happen on the reconnected client)
            if (newOrAcceptedChange)
            {
                if (newChange.NewEntity != null && !newChange.NewEntity.Disabled && newChange.EntityTypeID != Guid.Empty)
                {
                    // if its a hub thats replicating changes (or the client itself sending changes)
                    // we will have a mapping of all types (both the direct types and how it is composed in the sub model)
                    // so that we can set the poperat type.

                    bool directEntityMatch = CompositionFromEntityType.ContainsKey(newChange.EntityTypeID);
                    // The type ID may be a direct entity type or a composition type; a composition
                    // ID is mapped to its entity type before the change is stored.
                    bool compositionMatch = EntityTypeFromComposition.ContainsKey(newChange.EntityTypeID);

                    if (directEntityMatch)
                        AddChangeDataItem(newChange);
                    else if (compositionMatch)
                    {
                        newChange.EntityTypeID = EntityTypeFromComposition[newChange.EntityTypeID];

                        AddChangeDataItem(newChange);
                    }
                    else
                    {
                        //this should never happen, unless you need to restart the client probably
                        LogMessage(LogItemType.ConnectionMessage, "Got change with faulty EntityType composition, restart the client to fix this.");
                        // A type found in neither map drops the change and disconnects the client
                        // that sent it.
                        DisconnectClient(newChange.SourceClientID);
                    }
                }
                else
                {
                    //somewhere in the code it must have been lost the entityTypeID so we take it from the newentity
                    if (newChange.NewEntity != null && newChange.EntityTypeID == Guid.Empty)
                    {
                        // Changes with no entity, a disabled entity or an empty type arrive here;
                        // an empty type is taken from the entity when there is one, then the
                        // change is stored as is.
                        newChange.EntityTypeID = newChange.NewEntity.EntityTypeId;
                    }

                    AddChangeDataItem(newChange);
                }
            }
            else
            {
                // A change seen before is not stored again; if it is already saved, its saved
                // state is reported once more.
                var change = CurrentChanges.GetItem(newChange.Id);
                if (change.Saved) ReportSavedChanges(new List<Guid>() { change.Id });
            }

            return true;
        }

        /// <summary>
        /// Changes are applied oldest first by ChangeDate: a batch dated 10:05 and 10:01 stores the
        /// 10:01 change first. It throws while RecieveChanges is false.
        /// </summary>
        public bool AddNewChangeItems(List<global::DataRepositoryShared.Syncronization.ChangeBase> newChanges, long installationID)
        {
            ControlServerStatus();
            if (!RecieveChanges)
            {
                throw new Exception("Server not started");
            }

            foreach (var change in (from x in newChanges orderby x.ChangeDate select x).ToList())
            {
                AddNewChangeItem(change, installationID);
            }

            return true;
        }

        /// <summary>
        /// Starts the server: both using https (ETP-C and other clients) and http
        /// </summary>
        void StartServer(long installationID, bool useTCP, int tcpPort)
        {
            // Records which host came up; the method throws only when neither did.
            bool httpOK = false;
            bool httpsOK = false;

            if (DisableHTTPFallback)
            {
                LogMessage(LogItemType.Message, "HTTP fallback for HTTPS is disable, only listens to HTTPS traffic.", "StartHttpsService");
            }
            else
                try
                {
                    // Without DisableHTTPFallback, HTTP is started first; a failure is logged and
                    // startup goes on to HTTPS.
                    StartHttpService(installationID, useTCP, tcpPort);
                    httpOK = true;
                }
                catch (Exception e)
                {
                    LogMessage(LogItemType.Failure, e.Message, "StartHttpService");
                }

            //start https server
            if (!string.IsNullOrEmpty(CertificateThumbprint))
            {
                bool notFound = true;
                // The certificate is looked up by thumbprint in the personal store of the local
                // machine, then of the current user; the first store holding it starts HTTPS and
                // ends the search.
                foreach (var location in new[] { StoreLocation.LocalMachine, StoreLocation.CurrentUser })
                {
                    var store = new X509Store(StoreName.My, location);
                    store.Open(OpenFlags.ReadOnly);
                    if (store.Certificates.Find(X509FindType.FindByThumbprint, CertificateThumbprint, false).Count > 0)
                    {
                        //try use https
                        try
                        {
                            StartHttpsService(installationID, useTCP, tcpPort);
                            httpsOK = true;
                        }
                        catch (Exception e)
                        {
                            LogMessage(LogItemType.Failure, e.Message, "StartHttpsService");
                        }
                        notFound = false;
                        break;
                    }
                    store.Close();
                }
                // With a thumbprint set but found in neither store, only the HTTP host can be
                // running; with DisableHTTPFallback also set, the check below throws.
                if (notFound)
                {
                    LogMessage(LogItemType.Failure, "Certificate with thumbprint \"" + CertificateThumbprint + "\" not found. HTTPS service not started.", "StartHttpsService");
                }
            }
            //check if server started
            if (!httpOK && !httpsOK) throw new Exception("Unable to start server. Confirm that user has rights to open server (try run as Admin) or check port 443 or 80.");
        }

        /// <summary>
        /// Each proto change is converted with the given source IDs; a conversion returning null is
        /// dropped, and the rest go through AddNewChangeItems, so they are sorted by date and
        /// refused while RecieveChanges is false.
        /// </summary>
        public bool AddNewChangeItemsProto(List<ChangeBaseProto> newChanges, Guid sourceClientID, Guid sourceID, long installationID)
        {
            ControlServerStatus();
            var list = new List<global::DataRepositoryShared.Syncronization.ChangeBase>();
            foreach (var change in newChanges)
            {
                var c = ConvertToChangeBase(change, sourceClientID, sourceID);
                //if entitytype not correct this wont work
                if (c != null) list.Add(c);
            }
            AddNewChangeItems(list, installationID);
            return true;
        }

        /// <summary>
        /// Records that the client has received the change; the result is always true.
        /// </summary>
        public bool AddNewChangeRecieved(Guid newChange, Guid clientID, long installationID)
        {
            AddChangeDataClientRecieved(newChange, clientID);
            return true;
        }

        /// <summary>
        /// Throws while RecieveChanges is false; with no UserManager it returns LOGIN_SERVER_BUSY,
        /// with no user whose AccountName matches exactly it returns LOGIN_UNAUTHORIZED, else the
        /// first match's result from UserManager.
        /// </summary>
        public Guid AuthenticateUser(string userName, string password, long installationID)
        {
            ControlServerStatus();
            if (!RecieveChanges)
            {
                Log("Login attempt failed: Server not started. User: " + userName, LogItemType.Message);
                throw new Exception("Not started");
            }
            if (UserManager != null && RecieveChanges)
            {
                Log("Server state " + hostService.State.ToString(), LogItemType.Message);
                Log("Authenticating user " + userName, LogItemType.Message);
                var list = UserManager.GetUsers();
                var user = list.Where(x => x.AccountName == userName).FirstOrDefault();
                if (user != null)
                    return UserManager.AuthenticateUser(user, password);
                else
                {
                    Log("Login attempt failed: LOGIN_UNAUTHORIZED. User: " + userName, LogItemType.Message);
                    return ErrorCodes.LOGIN_UNAUTHORIZED;
                }
            }
            else
            {
                Log("Login attempt failed: LOGIN_SERVER_BUSY. User: " + userName, LogItemType.Message);
                return ErrorCodes.LOGIN_SERVER_BUSY;
            }
        }

        /// <summary>
        /// The hub argument is not used; the base class's AuthenticateUser checks the login.
        /// </summary>
        public override Guid AuthenticateUserOnHub(global::DataRepositoryShared.Syncronization.RSHubConnection hub, string userName, string password)
        {
            return base.AuthenticateUser(userName, password);
        }

        /// <summary>
        /// Each seen change is marked as received by the client and taken off the client's pending
        /// list, so it is not sent again; then the reply is built, the check-in time stored, and a
        /// new client registered under its ID as name. It returns null while RecieveChanges is
        /// false or when anything throws, after logging.
        /// </summary>
        public CheckInMessage ClientCheckIn(Guid clientID, DateTime lastChangeUpdate, long installationID, List<Guid> seenChanges)
        {
            ControlServerStatus();
            try
            {
                if (RecieveChanges)
                {
                    foreach (var c in seenChanges)
                    {
                        AddChangeDataClientRecieved(c, clientID);
                    }
                    //also mark the one seen as send
                    if (ClientSyncChangeList.ContainsKey(clientID))
                    {
                        var rlist = ClientSyncChangeList.GetItem(clientID);

                        foreach (var c in seenChanges)
                        {
                            rlist.RemoveItem(c);
                        }
                    }

                    var msg = CreateCheckInMessage(clientID, lastChangeUpdate);
                    clientCheckInCollection.AddItem(clientID, new ClientCheckInItem() { ClientID = clientID, LastDate = RSDateTime.Now });

                    if (msg.IsNewClient)
                    {
                        RegisterClient(clientID, clientID.ToString(), installationID);
                    }

                    return msg;
                }

                return null;
            }
            catch (Exception e)
            {
                log.UnhandledException(e, "RSWCFHub");
            }
            return null;
        }

        public CheckInMessageProto ClientCheckInProto(Guid clientID, DateTime lastChangeUpdate, List<Guid> seenChanges, string version)
        {
            // The proto form uses this hub's own installation number and converts the reply's
            // changes and change updates to proto types; a null reply stays null.
            var msg = ClientCheckIn(clientID, lastChangeUpdate, GetInstallationNumber(), seenChanges);
            if (msg == null) return null;

            var n = new CheckInMessageProto();
            n.IsNewClient = msg.IsNewClient;
            n.NotSeenChanges = (from x in msg.NotSeenChanges select ConvertToChangeBaseProto(x)).ToList();
            n.ChangeUpdates = (from x in msg.ChangeUpdates select ConvertToChangeUpdateProto(x)).ToList();

            return n;
        }

        /// <summary>
        /// The hub connects to no other hub, so this reports success at once.
        /// </summary>
        public override bool ConnectToHub(global::DataRepositoryShared.Syncronization.RSHubConnection hub)
        {
            return true;
        }

        /// <summary>
        /// Converts each item in list, in order, with the shared serializeHelper.
        /// </summary>
        public List<RSProtoEntity> ConvertToProtoEntities(List<IRSProxyItem> completeList, List<IRSProxyItem> list, bool excludeNotNeeded)
        {
            var l = new List<RSProtoEntity>();
            foreach (var item in list)
            {
                l.Add(ConvertToRSProtoEntity(serializeHelper, item, excludeNotNeeded));
            }
            return l;
        }

        public CheckInMessage CreateCheckInMessage(Guid clientID, DateTime lastChangeUpdate)
        {
            var message = new CheckInMessage();

            //lets back up the date
            var date = lastChangeUpdate != default(DateTime) ? lastChangeUpdate.AddMinutes(-1) : lastChangeUpdate;

            message.CurrentModel = CurrentSettings.CurrentModel;

            var changes = new List<ChangeBase>();
            // Pending changes go out oldest first; a client with no pending list that KnownClients
            // does not hold is flagged as new so ClientCheckIn registers it.
            if (ClientSyncChangeList.ContainsKey(clientID)) changes = ClientSyncChangeList.GetItem(clientID).GetList().OrderBy(x => x.ChangeDate).ToList();
            else
            {
                if (!KnownClients.GetList().Select(x => x.ID).Contains(clientID))
                {
                    message.IsNewClient = true;
                }
            }

            var newEntityChanges = changes.Where(x => x.NewEntity != null).ToList();

            // With the default limits, 250 pending new-entity changes send only the first 200; 150
            // of them among 1200 changes send the 150 and then 850 others; 150 among 500 send all
            // 500. New-entity changes always come before field changes.
            if (newEntityChanges.Count > MaxEntitiesToSend)
            {
                message.NotSeenChanges.AddRange(ConvertChanges(newEntityChanges.Take(MaxEntitiesToSend)));
            }
            else if (changes.Count > MaxFieldChangesToSend)
            {
                message.NotSeenChanges.AddRange(ConvertChanges(newEntityChanges));
                message.NotSeenChanges.AddRange(ConvertChanges(changes.Except(newEntityChanges).Take(MaxFieldChangesToSend - message.NotSeenChanges.Count)));
            }
            else
            {
                message.NotSeenChanges.AddRange(ConvertChanges(newEntityChanges));
                message.NotSeenChanges.AddRange(ConvertChanges(changes.Except(newEntityChanges)));
            }
            // The hub's local clock time goes with every reply.
            message.ServerTime = DateTime.Now;

            if (SavedChangesDictionary.ContainsKey(clientID))
            {
                // Saved-change reports, then error reports, are taken out and cleared in the same
                // step, so each goes to the client in one reply only.
                var changeupdates = SavedChangesDictionary.GetItem(clientID).GetAndClearList();
                message.ChangeUpdates.AddRange(changeupdates);
            }

            if (SavedChangesErrorDictionary.ContainsKey(clientID))
            {
                var changeupdates = SavedChangesErrorDictionary.GetItem(clientID).GetAndClearList();
                message.ChangeUpdates.AddRange(changeupdates);
            }

            return message;
        }

        /// <summary>
        /// Hands the disconnect to the base class and always reports success.
        /// </summary>
        public bool DisconnectClient(Guid clientID)
        {
            base.DisconnectClient(clientID);

            return true;
        }

        #endregion Public Methods
    }
}
