/*
 * Keeps a client in sync with a hub over a WCF service client. Initialize sets the installation
 * number, ConnectToHub opens a verified channel (HTTPS first, then HTTP), and each sync operation
 * (settings, definitions, model packages, check-ins, change uploads, receipts, server time) is
 * sent as a named request through SynchronousCall on the shared Client. The sync operations share
 * that Client, InstallationID, and the Definitions list that the entity-list converters join
 * against, so definitions must be fetched before model packages are converted. The first check-in
 * probes which check-in format the server answers; proto messages are then converted to and from
 * ChangeBase and RSEntity by matching positional values to definition columns ordered by ID.
 * Failed calls are counted by FailedConnection, which aborts the client at MaxNumberOfFails, and
 * RunScriptOnHub runs a script on a hub through its own short-lived client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Threading.Tasks;
using Library.DataProxy.Helpers;
using SyncClientWCF.RSProductionServer;
using DataRepositoryShared.Syncronization;
using DataRepositoryShared.Data;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.DataRepositoryShared.Syncronization.Changes;
using System.Runtime.CompilerServices;
using Library.Syncronization.WCF;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.ServiceModel.Description;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace SyncClientWCF
{
    /// <summary>
    /// Implements the RSClient operations on one RSProductionSystemServiceClient held in Client.
    /// ID, SSLEnabled, DataSourceID, InitializeOnPreInit, GetCurrentDefinitions and
    /// CompositionFromEntityType are inherited members used below.
    /// </summary>
    public class WCFClient : DataRepositoryShared.Syncronization.RSClient
    {

#region Server properties

        /// <summary>
        /// Exposes the inherited ID, which is also sent as ClientID in check-ins, change receipts,
        /// the proto change upload and the disconnect message.
        /// </summary>
        public Guid SyncClientID
        {
            get { return ID; }
        }
#endregion

        /// <summary>
        /// Connect replaces this on each connection attempt, and SafeAbortClient and
        /// CloseConnection abort it rather than close it. The hub operations below all go through
        /// whatever instance is held here.
        /// </summary>
        public RSProductionSystemServiceClient Client { get; set; }

        /// <summary>
        /// Keeps the container so that Statistics can be resolved lazily on first use rather than
        /// at construction.
        /// </summary>
        public WCFClient(IUnityContainer container, IMessenger messenger, ILog log)
            : base(messenger, true)
        {
            this._log = log;
            _container = container;
            
        }

        /// <summary>
        /// Abort drops pending calls immediately. Client keeps the aborted instance, and
        /// ConnectToHub sees that it is not Opened and builds a new one. Errors are logged at
        /// Critical level and not rethrown.
        /// </summary>
        private void CloseConnection()
        {
            try
            {
                if (Client != null)
                {
                    Client.Abort();
                }
            }
            catch (Exception ex)
            {
                _log.Write(LogItemType.Critical, ex.ToString(), "CloseConnection");
            }
        }

        private long _numberOfCalls = 0;
        private long _totalResonseTime = 0;
        private long _numberOfTimeOuts = 0;
        /// <summary>
        /// Resolves IClientStatisticService from the container on first use and caches it. While no
        /// registration exists it returns null and checks the container again on every access.
        /// </summary>
        private IClientStatisticService Statistics
        {
            get
            {
                if (_statistics == null)
                {
                    if (_container.IsRegistered<IClientStatisticService>())
                        _statistics = _container.Resolve<IClientStatisticService>();
                }
                return _statistics;
            }
        }

        /// <summary>
        /// Successful calls never reset the count, so it is cumulative since the last abort. With
        /// the default of 200, the 200th failed call triggers the abort.
        /// </summary>
        private long _maxNumberOfFails = 200;
        private IClientStatisticService _statistics = null;
        public long NumberOfFails
        {
            get { return _numberOfFails; }
            set { _numberOfFails = value; }
        }

        public long MaxNumberOfFails
        {
            get { return _maxNumberOfFails; }
            set { _maxNumberOfFails = value; }
        }

        private long _numberOfFails = 0;

        private ILog _log;
        private IUnityContainer _container;
        /// <summary>
        /// Lock object that serializes connection setup in ConnectToHub on this instance.
        /// </summary>
        private string connectLock = "_lock_";
        /// <summary>
        /// Starts at DateTime.MinValue, so the first ConnectToHub always finds it more than ten
        /// minutes old. Connect and the check-in, change, receipt and server-time calls refresh it.
        /// </summary>
        public DateTime lastSucessfulConnection = new DateTime();
        /// <summary>
        /// Starts at the current time, which keeps the five-minute stuck-client reset in
        /// ConnectToHub from firing during the first five minutes.
        /// </summary>
        public DateTime lastConnectionAttempt = RSDateTime.Now;
        /// <summary>
        /// Set false at the start of each connection attempt and true only when Connect verifies
        /// the installation number. The fast path in ConnectToHub requires it.
        /// </summary>
        public bool lastConnectionAttemptSuccesfull = false;
        /// <summary>
        /// Shows the pattern most hub operations follow. Record the call in Statistics, then send
        /// the named operation through SynchronousCall with its own timeout and a new Guid, and
        /// read the typed result. On any exception, count the failure with FailedConnection and
        /// rethrow it to the caller.
        /// </summary>
        public override DataRepositoryShared.Syncronization.SyncronizationSettings GetCurrentSettingsFromHub(DataRepositoryShared.Syncronization.RSHubConnection Hub, long InstallationID)
        {
            try
            {
                var guid = Guid.NewGuid();
                
                
                Statistics.GetCurrentSettingsExecuted();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetCurrentSettings", RSClientSyncSettings.GetCurrentSettingsTimeout, new GetCurrentSettingsRequest() { InstallationID = InstallationID}, guid);
                return CommandState.Result.GetCurrentSettingsResult; ;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Set by Initialize and sent with most requests. It forms the path segment of the service
        /// URL, and Connect accepts a hub only if the hub reports this same number.
        /// </summary>
        private long InstallationID;
        /// <summary>
        /// Stores the installation number before any connection attempt, since ConnectToHub builds
        /// its URLs from it. Also sets the inherited InitializeOnPreInit flag.
        /// </summary>
        public override void Initialize(long InstallationID)
        {
            this.InstallationID = InstallationID;
            InitializeOnPreInit = true;
        }

        /// <summary>
        /// Holds the definitions last fetched by GetDefinitionsFromHub or
        /// GetZippedDefinitionsFromHub. Both ConvertToRSEntityList overloads join against it, so
        /// one of those methods must run before model packages are converted.
        /// </summary>
        private List<RSMetaEntity> Definitions;

        public override bool ConnectToHub(DataRepositoryShared.Syncronization.RSHubConnection hub)
        {
            try
            {
                // This check runs outside the lock, so it can act while another thread holds it.
                // It fires only when the client is not open, the last attempt began over five
                // minutes ago, and that attempt was never marked successful.
                if ((Client == null || Client.State != CommunicationState.Opened) && lastConnectionAttempt < RSDateTime.Now.AddMinutes(-5) && !lastConnectionAttemptSuccesfull)
                {
                    // Client got stuck for 5 minutes in above if. This should not be happening. Probably due to deadlock.
                    // Reset client to try connection again and log incident.
                    lastConnectionAttempt = RSDateTime.Now;
                    // lastConnectionAttempt was renewed just above, so calls in the next five
                    // minutes skip this reset. SSL is cleared and the client dropped so the next
                    // attempt starts from scratch.
                    SSLEnabled = false;
                    SafeAbortClient();
                    Client = null;
                    LogMessage(LogItemType.Warning, "Resetting Client after it got stuck in lock for over 5min. This should not happend!", "ConnectToHub");
                }
                lock (connectLock) // Makes sure that there is always at most one thread using RSProductionSystemServiceClient.state
                {

                    // An open client is reused only if Connect verified the last attempt. An open
                    // client whose last attempt is not marked successful passes neither this test
                    // nor the next one, so the method falls through and returns false.
                    if (Client != null && Client.State == CommunicationState.Opened && lastConnectionAttemptSuccesfull) return true;
                    if (Client == null || Client.State != CommunicationState.Opened)
                    {
                        // While lastSucessfulConnection is still at its initial DateTime.MinValue,
                        // this holds on every attempt until one succeeds. SSLEnabled is then set
                        // from the result of the HTTPS attempt below.
                        if (lastSucessfulConnection < RSDateTime.Now.AddMinutes(-10))
                            SSLEnabled = false;     // Try HTTP instead of HTTPS if connection has not been sucessfull for 10 minutes.


                        // Stamps the attempt time and clears the success flag before connecting.
                        // If Connect hangs, the stuck-client check above can reset the client
                        // after five minutes.
                        lastConnectionAttempt = RSDateTime.Now;
                        lastConnectionAttemptSuccesfull = false;
                        SafeAbortClient();
                        LogMessage(LogItemType.Notification, "Trying HTTPS", "Connection");
                        // This is a process-wide setting. It restricts every
                        // ServicePointManager-based HTTP connection in the application domain to
                        // TLS 1.2, not just this client.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        // SSLEnabled records whether the HTTPS attempt succeeded; the plain HTTP
                        // binding is tried only when it failed.
                        SSLEnabled = Connect(ServiceHelper.CreateDefaultHttpsBinding(RSClientSyncSettings.WebServiceTimeout), ServiceHelper.CreateEndpoint("https://" + hub.URL + "/" + this.InstallationID + "/RSProductionServer/"));

                        if (SSLEnabled)
                            return true;

                        LogMessage(LogItemType.Notification, "HTTPS Failed, falling back to HTTP", "Connection");
                        LogMessage(LogItemType.Notification, "Trying HTTP", "Connection");
                        // The HTTP result is returned as is and leaves SSLEnabled false.
                        return Connect(ServiceHelper.CreateDefaultBinding(RSClientSyncSettings.WebServiceTimeout), ServiceHelper.CreateEndpoint("http://" + hub.URL + "/" + this.InstallationID + "/RSProductionServer/"));
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage(LogItemType.Error, ex, "Connection");
            }
            return false;
        }

        /// <summary>
        /// Builds a new client on the given binding and endpoint and verifies it by asking the hub
        /// for its installation number. The connection counts as good only when that number equals
        /// InstallationID. On an exception the new client is aborted and false is returned; on a
        /// mismatched number the client is kept in Client and false is returned.
        /// </summary>
        private bool Connect(Binding binding, EndpointAddress endpoint)
        {
            try
            {


                this.Client = new RSProductionSystemServiceClient(binding, endpoint);
                // The inspector behaviour has to be added before the first call, because WCF
                // applies endpoint behaviours when the channel opens.
                Client.Endpoint.EndpointBehaviors.Add(new AddInspectorEndpointBehaviour());
                var CommandState = Client.SynchronousCall(this, Statistics, "GetInstallationNumber", RSClientSyncSettings.GetInstallationNumberTimeout, new GetInstallationNumberRequest(), Guid.NewGuid());
                if (CommandState.Result.GetInstallationNumberResult == this.InstallationID)
                {
                    lastSucessfulConnection = RSDateTime.Now;
                    lastConnectionAttemptSuccesfull = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogMessage(LogItemType.Error, ex, "Connection");
                SafeAbortClient();
            }

            return false;
        }

        /// <summary>
        /// Aborts the current client and logs any abort error at Error level instead of letting it
        /// escape.
        /// </summary>
        private void SafeAbortClient()
        {
            try
            {
                if (Client != null)
                    Client.Abort();
            } catch (Exception ex){ LogMessage(LogItemType.Error, ex, "SafeAbortClient"); }
        }

        /// <summary>
        /// Runs the base disconnect first, then aborts the channel. Client keeps the aborted
        /// instance until the next ConnectToHub replaces it.
        /// </summary>
        public override void Disconnect()
        {
			base.Disconnect();
            CloseConnection();
        }


        public override void SendRequestDataModelResetToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {

        }

        public override void SendRequestDefinitionModelResetToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {

        }

        /// <summary>
        /// Besides returning the list, caches it in Definitions for the list converters.
        /// </summary>
        public override List<RSMetaEntity> GetDefinitionsFromHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {
            try
            {
                Statistics.GetDefinitionsFromHubExecuted();
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetDefinitions", RSClientSyncSettings.GetDefinitionsTimeout, new GetDefinitionsRequest()
                {
                    InstallationID = this.InstallationID
                }, guid);

                Definitions = CommandState.Result.GetDefinitionsResult.ToList();
                return Definitions;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// The reply goes through the RSProtoEntity overload of ConvertToRSEntityList, which drops
        /// entities whose type is not in Definitions.
        /// </summary>
        public override List<RSEntity> GetModelPackage(DataRepositoryShared.Syncronization.RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID)
        {
            try
            {
                Statistics.GetModelPackageExecuted();
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetModelPackage", RSClientSyncSettings.GetModelPackageTimeout, new GetModelPackageRequest()
                {
                    InstallationID = this.InstallationID,
                    LoadSessionID = LoadSessionID,
                    LoadType = LoadType,
                    ModuleID = ModuleID,
                    PacketNumber = PacketNumber,
                    PacketSize = PacketSize
                }, guid);
                return ConvertToRSEntityList(CommandState.Result.GetModelPackageResult.ToList());
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Counts a failed hub call. When the count reaches MaxNumberOfFails, it logs critically,
        /// resets the count to zero and aborts the client, so the next ConnectToHub must rebuild
        /// it. With a limit of 3, failures 1 and 2 only increment, and the third logs "failed 3
        /// times" and aborts.
        /// </summary>
        private void FailedConnection()
        {
            NumberOfFails++;
            if (NumberOfFails >= MaxNumberOfFails)
            {
                LogMessage(LogItemType.Critical, "Connection has failed " + NumberOfFails + " times. Connection will now be aborted!", "WCFClient.FailedConnection");
                NumberOfFails = 0;
                CloseConnection();
            }
        }

        /// <summary>
        /// Asks the hub for the size of the load for the given load type, session and module;
        /// failures count like the other calls.
        /// </summary>
        public override long GetModelSize(DataRepositoryShared.Syncronization.RSHubConnection Hub, int LoadType, Guid LoadSessionID, Guid ModuleID)
        {
            try
            {
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetModelSize", RSClientSyncSettings.GetModelSizeTimeout, new GetModelSizeRequest()
                {
                InstallationID = InstallationID,
                LoadType = LoadType,
                ModuleID = ModuleID,
                LoadSessionID = LoadSessionID
            }, guid);

                return CommandState.Result.GetModelSizeResult;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the Guid the hub answers for the user. The credentials travel over whichever
        /// binding ConnectToHub ended up with, HTTPS or HTTP.
        /// </summary>
        public override Guid AuthenticateUserOnHub(DataRepositoryShared.Syncronization.RSHubConnection Hub, string UserName, string Password)
        {
            try
            {
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "AuthenticateUser", RSClientSyncSettings.AuthenticateUserTimeout, new AuthenticateUserRequest()
                {
                    InstallationID = this.InstallationID,
                    password = Password,
                    userName = UserName
                }, guid);

                return CommandState.Result.AuthenticateUserResult;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Unlike most calls here, a failure is rethrown without passing through FailedConnection,
        /// so it does not count toward MaxNumberOfFails.
        /// </summary>
        public override string GetVersion(DataRepositoryShared.Syncronization.RSHubConnection hub)
        {
            try
            {
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetVersion", RSClientSyncSettings.GetVersionTimeout, new GetVersionRequest()
                {
                    installationID = this.InstallationID
                }, guid);

                return CommandState.Result.GetVersionResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// CallerMemberName fills section with the calling method's name when the caller omits it.
        /// Both overloads pass straight to the injected ILog.
        /// </summary>
        public override void LogMessage(LogItemType type, string msg, [System.Runtime.CompilerServices.CallerMemberName] string section = "")
        {
            _log.Write(type, msg, section);
        }
        public override void LogMessage(LogItemType type, Exception ex, [System.Runtime.CompilerServices.CallerMemberName] string section = "")
        {
            _log.Write(type, ex, section);
        }

        /// <summary>
        /// Acknowledges one received change by id for this client. A successful reply also
        /// refreshes lastSucessfulConnection, which delays the HTTP fallback in ConnectToHub.
        /// </summary>
        public override bool SendChangeRecievedToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub, Guid RecievedChangeID)
        {
            try
            {
                Statistics.SendChangeRecievedExecuted();
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "AddNewChangeRecieved", RSClientSyncSettings.AddNewChangeRecievedTimeout, new AddNewChangeRecievedRequest()
                {
                    ClientID = ID,
                    NewChange = RecievedChangeID,
                    InstallationID = this.InstallationID
                }, guid);
                lastSucessfulConnection = RSDateTime.Now;
                return CommandState.Result.AddNewChangeRecievedResult;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        public override void SendResetChangesOnClientToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {

        }


        /// <summary>
        /// useProto selects the proto check-in and the proto change upload, and only
        /// DetermineServerCompability sets it. firstRun stays true until a probe gets a reply from
        /// the old check-in, so probing repeats on later check-ins until then.
        /// </summary>
        private bool useProto = false;
        private bool firstRun = true;
        /// <summary>
        /// On the first run the server is probed before the real check-in. That call therefore
        /// sends up to three check-ins with the same arguments: the two probes, then the one whose
        /// result is returned.
        /// </summary>
        public override CheckInMessage SendCheckInMessageToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub,
            DateTime LastChangeUpdate,
            List<Guid> SeenChanges)
        {
            try
            {
                if (firstRun)
                {
                    DetermineServerCompability(LastChangeUpdate, SeenChanges);
                }


                if (useProto)
                    return SendCheckInMessage(LastChangeUpdate, SeenChanges);

                return SendCheckInMessageOld(LastChangeUpdate, SeenChanges);
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Sends the old check-in and then the proto check-in, swallowing each failure, and treats
        /// a non-null reply as support. If both answer, it switches to proto; if only the old one
        /// answers, it keeps the old format. If the old one fails, firstRun stays true and the next
        /// check-in probes again, even if proto answered.
        /// </summary>
        private void DetermineServerCompability(DateTime LastChangeUpdate, List<Guid> SeenChanges)
        {
            bool usesOld = false;
            bool usesProto = false;
            try
            {
                var old = SendCheckInMessageOld(LastChangeUpdate, SeenChanges);
                usesOld = old != null;
            }
            catch
            {

            }

            try
            {
                var proto = SendCheckInMessage(LastChangeUpdate, SeenChanges);
                usesProto = proto != null;
            }
            catch
            {

            }

            if (usesOld && usesProto)
            {
                firstRun = false;
                useProto = true;
            }
            else if (usesOld)
            {
                firstRun = false;
            }
        }

        /// <summary>
        /// Sends InstallationID, ClientID, the last update time and the seen change ids. It reports
        /// how many unseen changes came back and returns the server's CheckInMessage unchanged.
        /// </summary>
        private CheckInMessage SendCheckInMessageOld(DateTime LastChangeUpdate,
            List<Guid> SeenChanges)
        {
            Statistics.SendCheckInMessageExecuted();
            var guid = Guid.NewGuid();
            var CommandState = Client.SynchronousCall(this, Statistics, "ClientCheckIn", RSClientSyncSettings.ClientCheckInTimeout, new ClientCheckInRequest()
            {
                ClientID = ID,
                InstallationID = this.InstallationID,
                LastChangeUpdate = LastChangeUpdate,
                SeenChanges = SeenChanges
            }, guid);

            Statistics.SyncClientChangesRecievedExecuted(CommandState.Result.ClientCheckInResult.NotSeenChanges.Count);

            lastSucessfulConnection = RSDateTime.Now;
            return CommandState.Result.ClientCheckInResult;
        }
        /// <summary>
        /// In the proto variant, the request carries a fixed version string and no InstallationID.
        /// The reply's change updates and unseen changes are converted element by element into a
        /// new CheckInMessage.
        /// </summary>
        private CheckInMessage SendCheckInMessage(DateTime LastChangeUpdate,
            List<Guid> SeenChanges)
        {
            Statistics.SendCheckInMessageExecuted();
            var guid = Guid.NewGuid();
            var CommandState = Client.SynchronousCall(this, Statistics, "ClientCheckInProto", RSClientSyncSettings.ClientCheckInTimeout, new ClientCheckInProtoRequest()
            {
                ClientID = ID,
                LastChangeUpdate = LastChangeUpdate,
                SeenChanges = SeenChanges,
                version = "1.0.0"
            }, guid);

            Statistics.SyncClientChangesRecievedExecuted(CommandState.Result.ClientCheckInProtoResult.NotSeenChanges.Count);

            var output = new CheckInMessage();
            output.ChangeUpdates = CommandState.Result.ClientCheckInProtoResult.ChangeUpdates.Select(x => ConvertToChangeUpdates(x)).ToList();
            output.IsNewClient = CommandState.Result.ClientCheckInProtoResult.IsNewClient;

            // Unseen changes go through ConvertToChangeBase, which needs the current entity
            // definitions to rebuild entity changes.
            output.NotSeenChanges = CommandState.Result.ClientCheckInProtoResult.NotSeenChanges.Select(x => ConvertToChangeBase(x)).ToList();

            lastSucessfulConnection = RSDateTime.Now;
            return output;
        }

        /// <summary>
        /// Copies the four properties one to one.
        /// </summary>
        private ChangeUpdate ConvertToChangeUpdates(ChangeUpdateProto x)
        {
            var output = new ChangeUpdate();
            output.ChangeID = x.ChangeID;
            output.EventDate = x.EventDate;
            output.EventType = x.EventType;
            output.Message = x.Message;
            return output;
        }

        /// <summary>
        /// Rebuilds a ChangeBase from the proto subtype. Field changes carry FieldID and Value;
        /// reference changes carry FieldID, ReferenceID and an Add or Remove mode. Delete changes
        /// carry a disabled entity without field data, and any other subtype is treated as a new
        /// entity.
        /// </summary>
        private ChangeBase ConvertToChangeBase(ChangeBaseProto change)
        {
            var output = new ChangeBase();
            output.ChangeDate = change.ChangeDate;
            output.EntityInstanceID = change.EntityInstanceID;
            output.Id = change.Id;
            if (change is ChangeBaseProtoField)
            {
                var x = (change as ChangeBaseProtoField);
                output.FieldID = x.FieldID;
                output.Value = x.Value;
            }
            else if (change is ChangeBaseProtoReference)
            {
                var x = (change as ChangeBaseProtoReference);
                output.FieldID = x.FieldID;
                // The proto carries only a bool, so any reference change that is not an add comes
                // back as Remove.
                if (x.Add)
                    output.Mode = ReferenceChangeMode.Add;
                else
                    output.Mode = ReferenceChangeMode.Remove;
                output.ReferenceID = x.ReferenceID;
            }
            else if (change is ChangeBaseProtoDelete)
            {
                var x = (change as ChangeBaseProtoDelete);
                // Passing true makes ConvertToRSEntity skip field data, which matches the delete
                // proto; ConvertToChangeBaseProto fills it with only a type and an id.
                output.NewEntity = ConvertToRSEntity(x.NewEntity, true);
            }
            else
            {
                var x = (change as ChangeBaseProtoNewEntity);
                output.NewEntity = ConvertToRSEntity(x.NewEntity, false);
            }
            return output;
        }

        /// <summary>
        /// Maps positional proto values back to field ids using the current definition for the
        /// entity's type, and returns null when no definition matches. Plain values and reference
        /// lists are matched separately, to the non-reference and the reference columns, each
        /// sorted by ID.
        /// </summary>
        private RSEntity ConvertToRSEntity(RSProtoEntity entity, bool Disabled)
        {
            var definition = GetCurrentDefinitions().FirstOrDefault(x => x.ID == entity.EntityTypeId);
            if (definition != null)
            {
                var output = new RSEntity();
                output.Id = entity.Id;
                output.EntityTypeId = entity.EntityTypeId;
                output.BaseTypeId = definition.BaseTypeID;
                output.Disabled = Disabled;

                if (!Disabled)
                {



                    // Both directions rely on this ordering. ConvertToRSProtoEntity writes values
                    // in the same ID order, so position i here means the i-th column by ID.
                    var fields = definition.Columns.Values.Where(x => !x.IsReference).OrderBy(x => x.ID).ToList();
                    var references = definition.Columns.Values.Where(x => x.IsReference).OrderBy(x => x.ID).ToList();


                    // Stops at the shorter of columns and values. With columns A<B<C and two
                    // values, A and B are filled and C is absent from FieldData.
                    for (int i = 0; i < fields.Count && i < entity.Values.Count; i++)
                    {
                        var field = new RSField();
                        field.DataValue = entity.Values[i];
                        field.FieldDefinitionId = fields[i].ID;
                        output.FieldData.Add(fields[i].ID, field);
                    }
                    for (int i = 0; i < references.Count && i < entity.ReferenceValues.Count; i++)
                    {
                        var field = new RSField();
                        // ToList gives each field its own new list instead of sharing the proto's
                        // collection.
                        field.DataValue = entity.ReferenceValues[i].ToList();
                        field.FieldDefinitionId = references[i].ID;
                        output.FieldData.Add(references[i].ID, field);
                    }
                }
                return output;
            }
            else
                return null;
        }

        /// <summary>
        /// Picks the proto subtype from the shape of the ChangeBase. No NewEntity with Mode None
        /// means a field change, and no NewEntity with any other mode means a reference change.
        /// With a NewEntity it is a delete when the entity is disabled and a new-entity change
        /// otherwise. Id, ChangeDate and EntityInstanceID are copied afterwards for every subtype.
        /// </summary>
        private ChangeBaseProto ConvertToChangeBaseProto(ChangeBase change)
        {
            ChangeBaseProto targetChange = null;
            if (change.NewEntity == null && change.Mode == ReferenceChangeMode.None)
            {
                targetChange = new ChangeBaseProtoField();
                (targetChange as ChangeBaseProtoField).FieldID = change.FieldID;
                (targetChange as ChangeBaseProtoField).Value = change.Value?.ToString();

            }
            else if (change.NewEntity == null)
            {
                targetChange = new ChangeBaseProtoReference();
                (targetChange as ChangeBaseProtoReference).FieldID = change.FieldID;
                // Add stays false for any mode other than Add, and ConvertToChangeBase reads that
                // back as Remove.
                if (change.Mode == ReferenceChangeMode.Add)
                    (targetChange as ChangeBaseProtoReference).Add = true;
                (targetChange as ChangeBaseProtoReference).ReferenceID = change.ReferenceID;
            }
            else
            {
                Guid entityTypeID = change.EntityTypeID;

                // CompositionFromEntityType replaces the type id when it has an entry for it. Only
                // the new-entity subtype uses the mapped id; the delete subtype keeps the original
                // EntityTypeID.
                if (CompositionFromEntityType.ContainsKey(change.EntityTypeID))
                    entityTypeID = CompositionFromEntityType[change.EntityTypeID];
                if (change.NewEntity.Disabled)
                {
                    targetChange = new ChangeBaseProtoDelete();
                    (targetChange as ChangeBaseProtoDelete).NewEntity = new RSProtoEntity() { EntityTypeId = change.EntityTypeID, Id = change.EntityInstanceID };
                }
                else
                {
                    // If no definition exists for the entity's type, ConvertToRSProtoEntity
                    // returns null and NewEntity is sent as null.
                    targetChange = new ChangeBaseProtoNewEntity();
                    (targetChange as ChangeBaseProtoNewEntity).NewEntity = ConvertToRSProtoEntity(change.NewEntity);
                    (targetChange as ChangeBaseProtoNewEntity).EntityTypeID = entityTypeID;
                }
            }
            targetChange.ChangeDate = change.ChangeDate;
            targetChange.EntityInstanceID = change.EntityInstanceID;
            targetChange.Id = change.Id;

            return targetChange;
        }

        /// <summary>
        /// Flattens an entity into two positional lists ordered by column ID, the inverse of
        /// ConvertToRSEntity. A plain column that is missing from FieldData or null becomes an
        /// empty string; other values are sent via ToString. A reference column that is missing,
        /// null or not a List&lt;Guid&gt; becomes an empty list; otherwise it becomes a copy of the
        /// list. Example: columns A&lt;B with only B set to 5 give Values ["", "5"].
        /// </summary>
        private RSProtoEntity ConvertToRSProtoEntity(DataRepositoryShared.Data.RSEntity e)
        {
            var definition = GetCurrentDefinitions().FirstOrDefault(x => x.ID == e.EntityTypeId);
            if (definition != null)
                return new RSProtoEntity()
                {
                    EntityTypeId = e.EntityTypeId,
                    Id = e.Id,
                    Values = definition.Columns.Values.Where(x => !x.IsReference).OrderBy(x => x.ID).Select(x => e.FieldData.ContainsKey(x.ID) ? e.FieldData[x.ID].DataValue != null ? e.FieldData[x.ID].DataValue.ToString() : "" : "").ToList(),
                    ReferenceValues = definition.Columns.Values.Where(x => x.IsReference).OrderBy(x => x.ID).Select(x => e.FieldData.ContainsKey(x.ID) ? (e.FieldData[x.ID].DataValue == null || (e.FieldData[x.ID].DataValue as List<Guid>) == null) ? new List<Guid>() : (e.FieldData[x.ID].DataValue as List<Guid>).ToList() : new List<Guid>()).ToList()
                };
            else
                return null;
        }
        /// <summary>
        /// Inner-joins each entity with the Definitions entry for its type, so entities with no
        /// matching definition are dropped. Field data is then filled positionally as in
        /// ConvertToRSEntity. Definitions must already be loaded, since Enumerable.Join throws on a
        /// null inner sequence.
        /// </summary>
        private List<DataRepositoryShared.Data.RSEntity> ConvertToRSEntityList(List<RSProtoEntity> list)
        {
            List<RSEntity> outputList = new List<RSEntity>();
            var entityDefs = list.Join(Definitions, e => e.EntityTypeId, d => d.ID, (e, d) => new { Entity = e, Definition = d }).ToList();
            foreach (var entityDef in entityDefs)
            {
                var entity = new RSEntity();
                entity.Id = entityDef.Entity.Id;
                entity.EntityTypeId = entityDef.Entity.EntityTypeId;
                entity.BaseTypeId = entityDef.Definition.BaseTypeID;
                var fields = entityDef.Definition.Columns.Values.Where(x => !x.IsReference).OrderBy(x => x.ID).ToList();
                var references = entityDef.Definition.Columns.Values.Where(x => x.IsReference).OrderBy(x => x.ID).ToList();
                for (int i = 0; i < fields.Count && i < entityDef.Entity.Values.Count; i++)
                {
                    var field = new RSField();
                    field.DataValue = entityDef.Entity.Values[i];
                    field.FieldDefinitionId = fields[i].ID;
                    entity.FieldData.Add(fields[i].ID, field);
                }
                for (int i = 0; i < references.Count && i < entityDef.Entity.ReferenceValues.Count; i++)
                {
                    var field = new RSField();
                    field.DataValue = entityDef.Entity.ReferenceValues[i].ToList();
                    field.FieldDefinitionId = references[i].ID;
                    entity.FieldData.Add(references[i].ID, field);
                }
                outputList.Add(entity);
            }
            return outputList;
        }

        /// <summary>
        /// Same mapping for RSSlimEntity, whose Values and ReferenceValues are arrays; the zipped
        /// package download uses this overload.
        /// </summary>
        private List<RSEntity> ConvertToRSEntityList(List<RSSlimEntity> list)
        {
            List<RSEntity> outputList = new List<RSEntity>();
            var entityDefs = list.Join(Definitions, e => e.EntityTypeId, d => d.ID, (e, d) => new { Entity = e, Definition = d }).ToList();
            foreach (var entityDef in entityDefs)
            {
                var entity = new RSEntity();
                entity.Id = entityDef.Entity.Id;
                entity.EntityTypeId = entityDef.Entity.EntityTypeId;
                entity.BaseTypeId = entityDef.Definition.BaseTypeID;
                var fields = entityDef.Definition.Columns.Values.Where(x => !x.IsReference).OrderBy(x => x.ID).ToList();
                var references = entityDef.Definition.Columns.Values.Where(x => x.IsReference).OrderBy(x => x.ID).ToList();
                for (int i = 0; i < fields.Count && i < entityDef.Entity.Values.Length; i++)
                {
                    var field = new RSField();
                    field.DataValue = entityDef.Entity.Values[i];
                    field.FieldDefinitionId = fields[i].ID;
                    entity.FieldData.Add(fields[i].ID, field);
                }
                for (int i = 0; i < references.Count && i < entityDef.Entity.ReferenceValues.Length; i++)
                {
                    var field = new RSField();
                    field.DataValue = entityDef.Entity.ReferenceValues[i].ToList();
                    field.FieldDefinitionId = references[i].ID;
                    entity.FieldData.Add(references[i].ID, field);
                }
                outputList.Add(entity);
            }
            return outputList;
        }
        /// <summary>
        /// Running count of packets raised for the current load type. GetZippedModelPackage resets
        /// it to zero when the load type changes and reports it as the event's PacketNumber, in
        /// place of the requested packetNumber.
        /// </summary>
        private int packetSent = 0;
        private int currentLoadType = 0;
        /// <summary>
        /// Downloads one gzip-compressed package synchronously, then returns a task that unzips it,
        /// parses it and raises the packet event. Errors from the call itself, including a reported
        /// error or cancellation, count through FailedConnection and are thrown before any task
        /// exists. Errors during unzipping or parsing are logged and end the returned task with
        /// that exception, without touching the failure count.
        /// </summary>
        public override Task GetZippedModelPackage(RSHubConnection hub,
            int packetNumber,
            int packetSize,
            int loadType,
            Guid loadSessionID,
            Guid moduleID,
            long numberOfPackets,
            DateTime sessionStart,
            DateTime packetStart)
        {
            DateTime start = RSDateTime.Now;

            
            try
            {

                Statistics.GetModelPackageExecuted();
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetZippedModelPackage", RSClientSyncSettings.GetModelPackageTimeout, new GetZippedModelPackageRequest()
                {
                    InstallationID = this.InstallationID,
                    LoadSessionID = loadSessionID,
                    LoadType = loadType,
                    ModuleID = moduleID,
                    PacketNumber = packetNumber,
                    PacketSize = packetSize
                }, guid);

                // CommandState can report an error or a cancellation instead of throwing. Both are
                // turned into exceptions here so that they reach the FailedConnection handling
                // below.
                if (CommandState.Error != null)
                    throw CommandState.Error;
                if (CommandState.Cancelled)
                    throw new OperationCanceledException("GetZippedModelPackage canceled");
                
                start = RSDateTime.Now;
                byte[] data = CommandState.Result.GetZippedModelPackageResult;
                


                var output = Task.Factory.StartNew(() =>
                {
                    var x = "";
                    try
                    {
                        x = GZipHelpers.Unzip(data);

                        start = RSDateTime.Now;

                        var outputList = new List<RSSlimEntity>();
                        // Each non-empty line of the unzipped text is one entity for the
                        // RSSlimEntity constructor. Empty lines, such as the one after a trailing
                        // newline, are skipped.
                        var stringData = x.Split('\n');
                        foreach (var item in stringData)
                        {
                            if (item != "")
                                outputList.Add(new RSSlimEntity(item));
                        }
                        start = RSDateTime.Now;

                        // A change of load type restarts the numbering: load types 1, 1, 2 give
                        // PacketNumber 0, 1 and then 0.
                        if (currentLoadType != loadType)
                        {
                            currentLoadType = loadType;
                            packetSent = 0;
                        }


                        var args = new EntityPackageRecievedEventArgs() { 
                            RecievedEntities = ConvertToRSEntityList(outputList),
                            NoOfPackets = numberOfPackets,
                            PacketNumber = packetSent,
                            TimeElapsedPackage = RSDateTime.Now - sessionStart,
                            TimeElapsedTotal = RSDateTime.Now - packetStart,
                            };

                        // The event is raised from inside the started task, not on the thread that
                        // called GetZippedModelPackage.
                        base.SendEntityPacketRecievedEvent(args);

                        packetSent++;
                    }
                    catch (Exception ex)
                    {
                        // The log line includes the whole unzipped text, which is still empty if
                        // Unzip itself failed.
                        LogMessage(LogItemType.Error, "Packet nr "+packetNumber+" failed to load. With message " + ex.Message + " " + ex.StackTrace + " , InnerException " + ex.InnerException?.Message + " " + ex.InnerException?.StackTrace + " ,  PackageData: " + x, "RSClientWCFSL");
                        throw ex;
                    }
                });
                return output;
                
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Sends an empty request; failures count like the other calls.
        /// </summary>
        public override int GetWebInterfaceVersion(RSHubConnection Hub)
        {
            try
            {
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetWebInterfaceVersion", RSClientSyncSettings.GetModelSizeTimeout, new GetWebInterfaceVersionRequest()
                {
                }, guid);

                return CommandState.Result.GetWebInterfaceVersionResult;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }
        /// <summary>
        /// Downloads all definitions as gzip text, splits it on the closing RSMetaEntity tag and
        /// re-appends the tag to each piece before parsing. For example,
        /// "&lt;RSMetaEntity&gt;A&lt;/RSMetaEntity&gt;&lt;RSMetaEntity&gt;B&lt;/RSMetaEntity&gt;\n"
        /// yields two definitions plus a whitespace piece that is skipped. A definition that fails
        /// to parse is logged and left out. Call failures propagate without going through
        /// FailedConnection.
        /// </summary>
        public override List<RSMetaEntity> GetZippedDefinitionsFromHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {
            // This local shadows the field until it is assigned at the end, so a failure part way
            // through leaves the earlier cache as it was.
            List<RSMetaEntity> Definitions = new List<RSMetaEntity>();
            var guid = Guid.NewGuid();
            var CommandState = Client.SynchronousCall(this, Statistics, "GetZippedDefinitions", RSClientSyncSettings.GetModelPackageTimeout, new GetZippedDefinitionsRequest(), guid);

            byte[] data = CommandState.Result.GetZippedDefinitionsResult;
            var x = GZipHelpers.Unzip(data);

            var data2 = x.Split(new string[] { "</RSMetaEntity>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var definition in data2)
            {
                if (!string.IsNullOrWhiteSpace(definition))
                {
                    try
                    {
                        Definitions.Add(new RSMetaEntity(definition + "</RSMetaEntity>"));
                    } catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "Parse definitions");
                    }
                }
            }

            this.Definitions = Definitions;

            return this.Definitions;
        }
        /// <summary>
        /// A successful reply also refreshes lastSucessfulConnection.
        /// </summary>
        public override DateTime SendGetServerTimeMessageToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {
            try
            {

                Statistics.SendGetServerTimeExecuted();
                var guid = Guid.NewGuid();
                var CommandState = Client.SynchronousCall(this, Statistics, "GetServerTime", RSClientSyncSettings.GetServerTimeTimeout, new GetServerTimeRequest(), guid);
                lastSucessfulConnection = RSDateTime.Now;
                return CommandState.Result.GetServerTimeResult;
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Tells the hub that this ClientID is leaving. The reply is ignored, and failures
        /// propagate without being counted.
        /// </summary>
        public override void SendDisconnectMessageToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub)
        {
            var guid = Guid.NewGuid();
            var CommandState = Client.SynchronousCall(this, Statistics, "DisconnectClient", RSClientSyncSettings.DisconnectClientTimeout, new DisconnectClientRequest()
            {
                ClientID = ID
            }, guid);
        }

        /// <summary>
        /// Builds a separate HTTP client for the given base url and installation. It is not opened,
        /// verified or stored in Client, and the caller owns it.
        /// </summary>
        public RSProductionSystemServiceClient ConnectToMetaServer(string url, long InstallationID)
        {
            return new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultBinding(RSClientSyncSettings.WebServiceTimeout), ServiceHelper.CreateEndpoint(url + "/" + InstallationID + "/RSProductionServer/"));

        }

        /// <summary>
        /// Records the batch size and how many entries were already marked SentToServer, then
        /// uploads in the format chosen by the check-in probe. Until a probe selects proto, the old
        /// request is used.
        /// </summary>
        public override bool SendNewChangeToHub(DataRepositoryShared.Syncronization.RSHubConnection Hub, List<ChangeBase> changes)
        {
            try
            {

                Statistics.SendNewChangesExecuted();
                Statistics.SyncClientChangesSentExecuted(changes.Count);
                Statistics.SyncClientChangesResentExecuted(changes.Count(x => x.SentToServer));
                if (useProto)
                {

                    return SendNewChanges(changes);
                }
                else
                {
                    return SendNewChangesOld(changes);
                }
            }
            catch (Exception ex)
            {
                FailedConnection();
                throw ex;
            }
        }

        private bool SendNewChangesOld(List<ChangeBase> changes)
        {

            var guid = Guid.NewGuid();
            var CommandState = Client.SynchronousCall(this, Statistics, "AddNewChangeItems", RSClientSyncSettings.AddNewChangeItemsTimeout, new AddNewChangeItemsRequest()
            {
                InstallationID = this.InstallationID,
                NewChanges = changes
            }, guid);

            lastSucessfulConnection = RSDateTime.Now;
            return CommandState.Result.AddNewChangeItemsResult;
        }

        /// <summary>
        /// Converts every change to its proto subtype. The upload is tagged with this client's ID
        /// and the inherited DataSourceID, which the old request does not send.
        /// </summary>
        private bool SendNewChanges(List<ChangeBase> changesToConvert)
        {

            var guid = Guid.NewGuid();

            var changes = changesToConvert.Select(x => ConvertToChangeBaseProto(x)).ToList();
            var CommandState = Client.SynchronousCall(this, Statistics, "AddNewChangeItemsProto", RSClientSyncSettings.AddNewChangeItemsTimeout, new AddNewChangeItemsProtoRequest()
            {
                InstallationID = this.InstallationID,
                SourceClientID = ID,
                SourceID = DataSourceID,
                NewChanges = changes
            }, guid);

            lastSucessfulConnection = RSDateTime.Now;
            return CommandState.Result.AddNewChangeItemsProtoResult;
        }

        /// <summary>
        /// Calls the service directly instead of through SynchronousCall, so no statistics,
        /// operation timeout or failure counting apply. RunScriptOnHub treats an empty Guid result
        /// as failed authentication.
        /// </summary>
        private Guid AuthenticateClient(RSProductionSystemServiceClient client, long installationNumber, string username, string password)
        {
            return client.AuthenticateUser(new AuthenticateUserRequest()
            {
                InstallationID = installationNumber,
                userName = username,
                password = password
            }).AuthenticateUserResult;
        }

        /// <param name="allowUnsecureConnection"> If true, will connect to url via HTTP if HTTPS fails. </param>
        public string RunScriptOnHub(string url, string username, string password, long installationNumber, string script, bool allowUnsecureConnection = false)
        {
            // Authenticates over HTTPS, optionally falls back to HTTP, then sends the script with
            // the authentication Guid as a bearer token. Every outcome comes back as text after
            // "Server result:" instead of being thrown. Any exception replaces the whole output
            // with the exception text.
            string output = "Server result:\n";

            RSProductionSystemServiceClient client = null;
            try
            {
                bool success = false;
                Guid client_id = Guid.Empty;
                try
                {
                    client = new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultHttpsBinding(RSClientSyncSettings.WebServiceTimeout), ServiceHelper.CreateEndpoint("https://" + url + "/" + installationNumber + "/RSProductionServer/"));
                    client_id = AuthenticateClient(client, installationNumber, username, password);
                    success = true;
                }
                catch (Exception ex)
                {
                    // An HTTPS failure is only logged. success stays false, which is what enables
                    // the HTTP attempt below.
                    _log.UnhandledException(ex, "RunScriptOnHub");
                }

                if (!success && allowUnsecureConnection)
                {
                    // The warning is put into the output so that the caller sees the script ran
                    // over plain HTTP.
                    output += "[SECURITY WARNING! - UNSECURE CHANNEL (HTTP)]\n";
                    client = new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultBinding(RSClientSyncSettings.WebServiceTimeout), ServiceHelper.CreateEndpoint("http://" + url + "/" + installationNumber + "/RSProductionServer/"));
                    // An exception here is not caught locally; it reaches the outer catch, which
                    // replaces the output with the exception text.
                    client_id = AuthenticateClient(client, installationNumber, username, password);
                }

                // A Guid.Empty result, or an HTTPS failure without permission to fall back, ends
                // with the authentication error text instead of running the script.
                if (client_id != Guid.Empty)
                {
                    ExecutePythonScriptRequest request = new ExecutePythonScriptRequest() { Authenication = "", Script = script };
                    // The OperationContextScope limits the Authorization header to this one call
                    // on client.InnerChannel.
                    using (var scope = new OperationContextScope(client.InnerChannel))
                    {
                        WebOperationContext.Current.OutgoingRequest.Headers.Add("Authorization", "Bearer " + client_id.ToString());
                        output += client.ExecutePythonScript(request).ExecutePythonScriptResult;
                    }
                }
                else
                {
                    output += "ERROR: Authentication failed";
                }
            }
            catch (Exception e)
            {
                LogMessage(LogItemType.Critical, "RunScriptOnHub: " + e.ToString(), "RunScriptOnHub");
                output = e.ToString();
            }
            finally
            {
                // Aborts whichever client was created last, on every path, including after a
                // successful script.
                if (client != null)
                    client.Abort();
            }
            return output;
        }



    }
}
