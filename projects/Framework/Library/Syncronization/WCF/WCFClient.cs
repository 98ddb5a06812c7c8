/*
 * Connects this synchronization client to a hub through a WCF service proxy and converts between
 * the service's wire types and the local RSEntity and ChangeBase model. Initialize must run first,
 * because every endpoint path and identity check uses InstallationID. ConnectToHub must succeed
 * before the other hub calls, since they all go through the Client proxy it stores. Entity
 * conversion depends on the cached definition list, which maps positional value arrays onto
 * columns sorted by ID, with reference and non-reference columns kept apart. Model packets arrive
 * gzipped with one entity per line, and are decoded on a background task that raises a packet
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Helpers;
using Library.DataRepositoryShared.Syncronization.Changes;
using WCF.RSProductionServer;
using Library.Data;

namespace Library.Syncronization.WCF
{
    /// <summary>
    /// Holds one proxy in Client, which only ConnectToHub replaces, and it does so under
    /// connectLock. Every other hub method reads Client without taking the lock.
    /// </summary>
    public class WCFClient : RSClient
    {
        /// <summary>
        /// Null until the first ConnectToHub attempt. After a failed attempt it holds the last
        /// proxy tried, which has been aborted.
        /// </summary>
        private RSProductionSystemServiceClient Client;
        /// <summary>
        /// LogMessage writes nothing when this is null.
        /// </summary>
        public ILog _log;
        private IClientStatisticService _statistics = null;
        private IClientStatisticService Statistics
        {
            get
            {
                if (_statistics == null)
                {

                }
                return _statistics;
            }
        }

        /// <summary>
        /// Set by Initialize. It is sent with most service calls and is embedded in every endpoint
        /// path that ConnectToHub builds.
        /// </summary>
        private long InstallationID { set; get; }

        /// <summary>
        /// The messenger and clock-sync flag go to the base class. The log is kept only for
        /// LogMessage.
        /// </summary>
        public WCFClient(IMessenger messenger, ILog log, bool clockSyncEnabled) : base(messenger, clockSyncEnabled)
        {
            _log = log;
        }

        /// <summary>
        /// Hub is not used here. The call goes through the proxy from ConnectToHub, and the
        /// installation ID passed in hides the stored property.
        /// </summary>
        public override SyncronizationSettings GetCurrentSettingsFromHub(RSHubConnection Hub, long InstallationID)
        {
            return Client.GetCurrentSettings(InstallationID);
        }

        /// <summary>
        /// Call this before ConnectToHub, because the URLs it builds and the handshake it performs
        /// both use this value.
        /// </summary>
        public override void Initialize(long InstallationID)
        {
            this.InstallationID = InstallationID;
        }

        /// <summary>
        /// Returns true only when a newly built or already open proxy answers GetInstallationNumber
        /// with this client's InstallationID. Transport order is the TCP port scan when UseTCP is
        /// set, otherwise HTTPS and then, if SSLEnabled is false, plain HTTP. Exceptions outside
        /// the per-attempt handlers are logged and the method returns false.
        /// </summary>
        public override bool ConnectToHub(RSHubConnection Hub)
        {
            try
            {
                // Serializes reconnects so that two threads cannot build and swap proxies at the
                // same time.
                lock (connectLock)
                {
                    // Fast path: an open proxy is reused without another handshake.
                    if (Client != null && Client.State == CommunicationState.Opened) return true;
                    if (Client == null || Client.State != CommunicationState.Opened)
                    {
                        // The old proxy is aborted rather than closed, because a faulted WCF
                        // channel cannot be closed gracefully.
                        if (Client != null) Client.Abort();

                        if (UseTCP)
                        {
                            for (int port = 4502; port < 4535; port++)
                            {
                                Client = new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultTCPBinding(), ServiceHelper.CreateEndpoint("net.tcp://" + Hub.URL + ":" + port.ToString() + "/" + InstallationID.ToString() + "/RSProductionServer/"));

                                // Endpoint behaviours have to be added before the proxy's first
                                // call opens the channel, so each new proxy gets the inspector
                                // here.
                                Client.Endpoint.EndpointBehaviors.Add(new AddInspectorEndpointBehaviour());


                                try
                                {
                                    // This is the identity handshake. A service that answers for a
                                    // different installation returns another number and is
                                    // aborted, so the scan moves on.
                                    var number = Client.GetInstallationNumber();
                                    if (number == InstallationID)
                                    {
                                        return true;
                                    }
                                    Client.Abort();
                                }
                                catch (Exception ex)
                                {
                                    // Refused connections and timeouts are swallowed here so that
                                    // the next port is tried.
                                    Client.Abort();
                                }
                            }
                        }
                        else
                        {
                            // This sets TLS 1.2 for the whole process through ServicePointManager,
                            // not just for this proxy.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


                            // HTTPS is tried first, with 60000 ms, that is 60 seconds, for all
                            // four binding timeouts.
                            Client = new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultHttpsBinding(60000), ServiceHelper.CreateEndpoint("https://" + Hub.URL + "/" + InstallationID.ToString() + "/RSProductionServer/"));

                            Client.Endpoint.EndpointBehaviors.Add(new AddInspectorEndpointBehaviour());


                            try
                            {
                                var number = Client.GetInstallationNumber();
                                if (number == InstallationID)
                                {
                                    // Records that the hub is reachable over HTTPS. While this
                                    // stays true, later reconnects skip the plain HTTP fallback.
                                    SSLEnabled = true;
                                    return true;
                                }
                                Client.Abort();
                            }
                            catch (Exception ex)
                            {
                                Client.Abort();
                            }
                            // Plain HTTP is attempted only when SSLEnabled is false, so a failed
                            // HTTPS attempt does not fall back once HTTPS has worked before.
                            if (!SSLEnabled)
                            {
                                // Plain HTTP uses the default binding, which has ten-minute
                                // timeouts.
                                Client = new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultBinding(), ServiceHelper.CreateEndpoint("http://" + Hub.URL + "/" + InstallationID.ToString() + "/RSProductionServer/"));

                                Client.Endpoint.EndpointBehaviors.Add(new AddInspectorEndpointBehaviour());

                                try
                                {
                                    var number = Client.GetInstallationNumber();
                                    if (number == InstallationID)
                                    {
                                        return true;
                                    }
                                    Client.Abort();
                                }
                                catch (Exception ex)
                                {
                                    Client.Abort();
                                }


                            }
                        }







                    }
                }

            }
            catch (Exception ex)
            {
                // The section name is passed explicitly, so the log entry reads "ConnectToHub"
                // whatever the caller is.
                LogMessage(LogItemType.UnhandledException, ex, "ConnectToHub");
            }
            // Reached on every path that does not return true, including a TCP scan with no
            // matching port and both HTTP attempts failing.
            return false;
        }

        public override void SendRequestDataModelResetToHub(RSHubConnection Hub)
        {

        }

        public override void SendRequestDefinitionModelResetToHub(RSHubConnection Hub)
        {

        }

        /// <summary>
        /// Shared cache of entity definitions. Null means not loaded. Both definition fetch methods
        /// fill it, and every entity conversion reads it.
        /// </summary>
        private List<RSMetaEntity> _definitions = null;

        /// <summary>
        /// Fetches when the cache is null or empty, so an empty result from the hub is requested
        /// again on the next call. On failure it reconnects using the given hub and rethrows the
        /// exception.
        /// </summary>
        public override List<RSMetaEntity> GetDefinitionsFromHub(RSHubConnection Hub)
        {
            try
            {
                if (_definitions == null || _definitions.Count == 0) Definitions = Client.GetDefinitions(InstallationID).ToList();


                return Definitions;
            }
            catch (Exception ex)
            {
                ConnectToHub(Hub);
                throw ex;
            }
        }
        /// <summary>
        /// The getter loads lazily through GetDefinitionsFromHub with a null hub. After that call
        /// _definitions is non-null, even if empty, so the getter does not recurse a second time.
        /// </summary>
        private List<RSMetaEntity> Definitions
        {
            get
            {
                if (_definitions == null) _definitions = GetDefinitionsFromHub(null);

                return _definitions;
            }
            set { _definitions = value; }
        }

        /// <summary>
        /// Entities whose EntityTypeId has no definition are dropped during conversion, so the
        /// result can be shorter than the packet.
        /// </summary>
        public override List<RSEntity> GetModelPackage(RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID)
        {
            return ConvertToRSEntityList(Client.GetModelPackage(PacketNumber, PacketSize, LoadType, InstallationID, LoadSessionID, ModuleID).ToList());
        }

        public override long GetModelSize(RSHubConnection Hub, int LoadType, Guid LoadSessionID, Guid ModuleID)
        {
            return Client.GetModelSize(LoadType, InstallationID, LoadSessionID, ModuleID);
        }
        /// <summary>
        /// The user name and password are forwarded unchanged, together with the stored
        /// InstallationID.
        /// </summary>
        public override Guid AuthenticateUserOnHub(RSHubConnection Hub, string UserName, string Password)
        {
            return Client.AuthenticateUser(UserName, Password, InstallationID);
        }

        /// <summary>
        /// CallerMemberName fills section with the calling member's name when it is omitted.
        /// </summary>
        public override void LogMessage(LogItemType type, string msg, [CallerMemberName] string section = "")
        {
            if (_log != null) _log.Write(type, msg, section);
        }
        public override void LogMessage(LogItemType type, Exception ex, [CallerMemberName] string section = "")
        {
            if (_log != null) _log.Write(type, ex, section);
        }

        /// <summary>
        /// Reports receipt using this client's ID and the stored InstallationID. The bool the
        /// service returns is passed back unchanged.
        /// </summary>
        public override bool SendChangeRecievedToHub(RSHubConnection Hub, Guid RecievedChangeID)
        {
            return Client.AddNewChangeRecieved(RecievedChangeID, ID, InstallationID);
        }
        public override void SendResetChangesOnClientToHub(RSHubConnection Hub)
        {

        }

        /// <summary>
        /// Stays true until a probe confirms that the old check-in works, so probing repeats on
        /// every check-in before that.
        /// </summary>
        bool firstRun = true;
        /// <summary>
        /// Chosen by DetermineServerCompability. When it is false, the old non-proto check-in is
        /// used.
        /// </summary>
        private bool useProto = false;
        /// <summary>
        /// While firstRun is set, the probe runs first and the real check-in follows, so the hub
        /// receives three check-ins on that call. If the old probe failed, useProto is still false
        /// and the old message is sent again. Exceptions from the chosen send are rethrown.
        /// </summary>
        public override CheckInMessage SendCheckInMessageToHub(RSHubConnection Hub, DateTime LastChangeUpdate, List<Guid> SeenChanges)
        {
            try
            {
                if (firstRun)
                {
                    DetermineServerCompability(LastChangeUpdate, SeenChanges);
                }
                if (useProto)
                    return SendCheckInMessage(LastChangeUpdate, SeenChanges);
                else
                    return SendCheckInMessageOld(LastChangeUpdate, SeenChanges);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends both kinds of check-in and swallows any exception. Both succeed: the proto message
        /// is used and probing stops. Only the old one succeeds: the old message is used and
        /// probing stops. The old one fails: both flags are unchanged and the next check-in probes
        /// again.
        /// </summary>
        private void DetermineServerCompability(DateTime LastChangeUpdate, List<Guid> SeenChanges)
        {
            bool oldWorkin = false;
            bool newWorkin = false;
            try
            {
                var oldCheckin = SendCheckInMessageOld(LastChangeUpdate, SeenChanges);
                oldWorkin = oldCheckin != null;
            }
            catch (Exception ex)
            {

            }

            try
            {
                var newCheckin = SendCheckInMessage(LastChangeUpdate, SeenChanges);
                newWorkin = newCheckin != null;
            }
            catch (Exception ex)
            {

            }

            if (oldWorkin && newWorkin)
            {
                firstRun = false;
                useProto = true;
            }
            else if (oldWorkin)
            {
                firstRun = false;
            }
        }

        /// <summary>
        /// base.ID has to be qualified because the local variable ID declared below hides the
        /// inherited member.
        /// </summary>
        private CheckInMessage SendCheckInMessageOld(DateTime LastChangeUpdate, List<Guid> SeenChanges)
        {


            Guid ID = Guid.NewGuid();
            return Client.ClientCheckIn(base.ID, LastChangeUpdate, InstallationID, SeenChanges.ToArray());


        }
        /// <summary>
        /// The proto check-in sends the version string "1.0.0" and no installation ID. The change
        /// lists are converted into the local ChangeUpdate and ChangeBase types.
        /// </summary>
        private CheckInMessage SendCheckInMessage(DateTime LastChangeUpdate, List<Guid> SeenChanges)
        {
            Guid localID = Guid.NewGuid();

            var checkIn = Client.ClientCheckInProto(base.ID, LastChangeUpdate, SeenChanges.ToArray(), "1.0.0");
            var result = new CheckInMessage();
            result.ChangeUpdates = checkIn.ChangeUpdates.Select(x => ConvertToChangeUpdates(x)).ToList();
            result.IsNewClient = checkIn.IsNewClient;
            // Converting new-entity and delete changes looks up entity definitions, so definitions
            // must be available at this point.
            result.NotSeenChanges = checkIn.NotSeenChanges.Select(x => ConvertToChangeBase(x)).ToList();

            return result;
        }

        public override DateTime SendGetServerTimeMessageToHub(RSHubConnection Hub)
        {
            return Client.GetServerTime();
        }
        public override void SendDisconnectMessageToHub(RSHubConnection Hub)
        {
            // The value returned by the service is not used.
            var test = Client.DisconnectClient(ID);
        }

        public RSProductionSystemServiceClient ConnectToMetaServer(string url, long InstallationID)
        {
            ServicePointManager.DefaultConnectionLimit = 200;


            RSProductionSystemServiceClient Client = new RSProductionSystemServiceClient(ServiceHelper.CreateDefaultBinding(), ServiceHelper.CreateEndpoint(url + "/" + InstallationID.ToString() + "/RSProductionServer/"));

            ConfigureClientEndPoint(Client.Endpoint);
            return Client;
        }

        static void ConfigureClientEndPoint(ServiceEndpoint endPoint)
        {
        }

        public override bool SendNewChangeToHub(RSHubConnection Hub, List<ChangeBase> changes)
        {
            // Changes are sent as ChangeBase, not converted to the proto types.
            return Client.AddNewChangeItems(changes.ToArray(), InstallationID);
        }

        /// <summary>
        /// On failure it reconnects using the given hub and then rethrows, like
        /// GetDefinitionsFromHub.
        /// </summary>
        public override int GetWebInterfaceVersion(RSHubConnection Hub)
        {
            try
            {
                Guid localID = Guid.NewGuid();

                return Client.GetWebInterfaceVersion();
            }
            catch (Exception ex)
            {
                ConnectToHub(Hub);
                throw ex;
            }
        }

        /// <summary>
        /// These accumulate seconds spent on the download (time1), unzipping (time2) and line
        /// parsing (time3). time4 is added in the finally block from whatever start holds at that
        /// moment, and the background task may already have reset start.
        /// </summary>
        private double time1 = 0;
        private double time2 = 0;
        private double time3 = 0;
        private double time4 = 0;

        /// <summary>
        /// Counts packets delivered for the current load type and is reported as the event's
        /// PacketNumber instead of the PacketNumber argument. With load type 1, packets are
        /// numbered 0, 1, 2. Switching to type 2 restarts the count at 0.
        /// </summary>
        private int PacketSent = 0;
        private int currentLoadType = 0;
        /// <summary>
        /// The download runs synchronously on the caller's thread. Unzipping, parsing and raising
        /// the event run on a started task, which this method returns. Exceptions inside the task
        /// are logged and not propagated, so the task completes normally even when decoding fails.
        /// </summary>
        public override Task GetZippedModelPackage(RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID, long NumberOfPackets, DateTime SessionStart, DateTime PacketStart)
        {
            var start = RSDateTime.Now;
            try
            {
                Guid localID = Guid.NewGuid();

                var data = Client.GetZippedModelPackage(PacketNumber, PacketSize, LoadType, InstallationID, LoadSessionID, ModuleID);
                time1 += (RSDateTime.Now - start).TotalSeconds;
                start = RSDateTime.Now;

                // The lambda captures start and shares it with this method, so the timing fields
                // depend on when each side reassigns it.
                return Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var unzippedData = GZipHelpers.Unzip(data);
                        time2 += (RSDateTime.Now - start).TotalSeconds;
                        start = RSDateTime.Now;
                        List<RSSlimEntity> EntityList = new List<RSSlimEntity>();
                        using (var sr = new StringReader(unzippedData))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Blank lines, such as a trailing newline, are skipped. Every
                                // other line must parse as one RSSlimEntity.
                                if (!string.IsNullOrEmpty(line))
                                {
                                    var ele = new RSSlimEntity(line);
                                    EntityList.Add(ele);
                                }
                            }
                        }
                        time3 += (RSDateTime.Now - start).TotalSeconds;
                        start = RSDateTime.Now;
                        if (currentLoadType != LoadType)
                        {
                            currentLoadType = LoadType;
                            PacketSent = 0;
                        }
                        // Entities without a matching definition are dropped by
                        // ConvertToRSEntityList before the event is raised.
                        SendEntityPacketRecievedEvent(new EntityPackageRecievedEventArgs()
                        {
                            RecievedEntities = ConvertToRSEntityList(EntityList),
                            NoOfPackets = NumberOfPackets,
                            PacketNumber = PacketSent,
                            TimeElapsedPackage = RSDateTime.Now - SessionStart,
                            TimeElapsedTotal = RSDateTime.Now - PacketStart
                        });


                        PacketSent++;
                        // Forces a full garbage collection after every packet, once the unzipped
                        // text and entity list are no longer needed.
                        GC.Collect();
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "GetZippedModelPackage");
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { time4 += (RSDateTime.Now - start).TotalSeconds; }
        }

        /// <summary>
        /// Fetches only when the cache is null, unlike GetDefinitionsFromHub, which also refetches
        /// on an empty list. The unzipped text is split on the closing tag and the tag is appended
        /// back, so
        /// "&lt;RSMetaEntity&gt;a&lt;/RSMetaEntity&gt;&lt;RSMetaEntity&gt;b&lt;/RSMetaEntity&gt;"
        /// becomes two pieces, "&lt;RSMetaEntity&gt;a" and "&lt;RSMetaEntity&gt;b", each restored
        /// with its closing tag.
        /// </summary>
        public override List<RSMetaEntity> GetZippedDefinitionsFromHub(RSHubConnection Hub)
        {
            if (_definitions == null)
            {
                var newDefinitions = new List<RSMetaEntity>();
                var zippedDefinitions = Client.GetZippedDefinitions(InstallationID);
                var unzipped = GZipHelpers.Unzip(zippedDefinitions);
                string[] separator = new string[] { "</RSMetaEntity>" };

                var entities = unzipped.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                foreach (var se in entities)
                {
                    // A trailing whitespace-only piece after the last closing tag is skipped here
                    // rather than parsed.
                    if (!string.IsNullOrWhiteSpace(se))
                    {
                        try
                        {
                            var newEntity = new RSMetaEntity(se + "</RSMetaEntity>");
                            newDefinitions.Add(newEntity);
                        }
                        catch (Exception ex)
                        {
                            // Parsing stops at the first piece that fails. Definitions parsed
                            // before it are kept and the rest are lost.
                            break;
                        }
                    }

                }

                // The cache is replaced even when the list is empty. A later GetDefinitionsFromHub
                // call then refetches, because the count is zero.
                Definitions = newDefinitions;
            }

            return Definitions;
        }

        private Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate ConvertToChangeUpdates(global::Library.Data.ChangeUpdateProto x)
        {
            return new Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate()
            {
                ChangeID = x.ChangeID,
                EventDate = x.EventDate,
                EventType = x.EventType,
                Message = x.Message
            };
        }

        /// <summary>
        /// Picks the change kind from the proto subtype. Any object that is not a field, reference
        /// or delete change falls into the last branch and is treated as a new entity.
        /// </summary>
        private ChangeBase ConvertToChangeBase(global::Library.Data.ChangeBaseProto change)
        {
            var cb = new ChangeBase();
            cb.ChangeDate = change.ChangeDate;
            cb.EntityInstanceID = change.EntityInstanceID;
            cb.Id = change.Id;
            if (change is ChangeBaseProtoField)
            {
                var m = change as ChangeBaseProtoField;
                cb.FieldID = m.FieldID;

                cb.Value = m.Value;
            }
            else if (change is ChangeBaseProtoReference)
            {
                var m = change as ChangeBaseProtoReference;
                cb.FieldID = m.FieldID;
                // Add false maps to Remove, so a reference change coming from the proto is never
                // None.
                if (m.Add)
                    cb.Mode = ReferenceChangeMode.Add;
                else
                    cb.Mode = ReferenceChangeMode.Remove;
                cb.ReferenceID = m.ReferenceID;
            }
            else if (change is ChangeBaseProtoDelete)
            {
                var m = change as ChangeBaseProtoDelete;
                // Delete changes carry a Disabled entity, and ConvertToRSEntity fills no field
                // data for it.
                cb.NewEntity = ConvertToRSEntity(m.NewEntity, true);
            }
            else//New Entity
            {
                var m = change as ChangeBaseProtoNewEntity;
                cb.NewEntity = ConvertToRSEntity(m.NewEntity, false);
            }


            return cb;
        }

        /// <summary>
        /// Maps values by position. Values[i] goes to the i-th non-reference column in ascending ID
        /// order, and ReferenceValues[i] goes to the i-th reference column. For non-reference
        /// columns with IDs 3 and 1 and Values ["a","b","c"], field 1 gets "a", field 3 gets "b",
        /// and "c" is dropped. Returns null when no definition matches the type.
        /// </summary>
        private RSEntity ConvertToRSEntity(global::Library.Data.RSProtoEntity entity, bool Disabled)
        {
            var definition = GetCurrentDefinitions().FirstOrDefault(x => x.ID == entity.EntityTypeId);
            if (definition != null)
            {
                var result = new RSEntity();
                result.Id = entity.Id;
                result.EntityTypeId = entity.EntityTypeId;
                result.BaseTypeId = definition.BaseTypeID;
                result.Disabled = Disabled;

                if (!Disabled)
                {
                    var fields = definition.Columns.Values.Where(x => x.IsReference == false).OrderBy(x => x.ID).ToList();
                    var refields = definition.Columns.Values.Where(x => x.IsReference == true).OrderBy(x => x.ID).ToList();

                    for (int i = 0; i < fields.Count && i < entity.Values.Length; i++)
                    {
                        var fielddata = new RSField();
                        fielddata.DataValue = entity.Values[i];
                        fielddata.FieldDefinitionId = fields[i].ID;
                        result.FieldData.Add(fields[i].ID, fielddata);
                    }

                    for (int i = 0; i < refields.Count && i < entity.ReferenceValues.Length; i++)
                    {
                        var fielddata = new RSField();
                        fielddata.DataValue = entity.ReferenceValues[i].ToList();
                        fielddata.FieldDefinitionId = refields[i].ID;
                        result.FieldData.Add(refields[i].ID, fielddata);
                    }
                }
                return result;
            }
            else return null;
        }

        /// <summary>
        /// Chooses the proto type in this order. No NewEntity and Mode None gives a field change.
        /// No NewEntity with any other mode gives a reference change. A Disabled entity gives a
        /// delete. Anything else gives a new entity. A null Value stays null after the ?. ToString.
        /// </summary>
        private global::Library.Data.ChangeBaseProto ConvertToChangeBaseProto(ChangeBase change)
        {
            if (change.NewEntity == null && change.Mode == ReferenceChangeMode.None)
            {
                var m = new ChangeBaseProtoField();

                m.ChangeDate = change.ChangeDate;
                m.EntityInstanceID = change.EntityInstanceID;
                m.Id = change.Id;
                m.FieldID = change.FieldID;
                m.Value = change.Value?.ToString();
                return m;
            }
            else if (change.NewEntity == null)
            {
                var m = new ChangeBaseProtoReference();
                m.ChangeDate = change.ChangeDate;
                m.EntityInstanceID = change.EntityInstanceID;
                m.Id = change.Id;
                m.FieldID = change.FieldID;
                // Remove leaves Add at its default, which is false. That matches how
                // ConvertToChangeBase reads the flag back.
                if (change.Mode == ReferenceChangeMode.Add)
                    m.Add = true;

                m.ReferenceID = change.ReferenceID;
                return m;
            }
            else if (change.NewEntity.Disabled)
            {
                var m = new ChangeBaseProtoDelete();
                m.ChangeDate = change.ChangeDate;
                m.EntityInstanceID = change.EntityInstanceID;
                m.Id = change.Id;
                m.NewEntity = new global::Library.Data.RSProtoEntity()
                {
                    // The type and id are taken from the change itself, not from NewEntity, and no
                    // field values are sent with a delete.
                    EntityTypeId = change.EntityTypeID,
                    Id = change.EntityInstanceID
                };
                return m;
            }
            else
            {
                var m = new ChangeBaseProtoNewEntity();
                m.ChangeDate = change.ChangeDate;
                m.EntityInstanceID = change.EntityInstanceID;
                m.Id = change.Id;
                m.NewEntity = ConvertToRSProtoEntity(change.NewEntity);
                return m;
            }
        }
        /// <summary>
        /// Builds the positional arrays in the same column order that ConvertToRSEntity reads. A
        /// missing field or null value becomes "". A missing or null reference becomes an empty
        /// array. Reference values must be List&lt;Guid&gt;, otherwise the cast throws. Returns
        /// null for an unknown type.
        /// </summary>
        private global::Library.Data.RSProtoEntity ConvertToRSProtoEntity(RSEntity e)
        {
            var de = GetCurrentDefinitions().FirstOrDefault(x => x.ID == e.EntityTypeId);
            if (de != null)
            {
                var result = new global::Library.Data.RSProtoEntity()
                {
                    EntityTypeId = e.EntityTypeId,
                    Id = e.Id,
                    Values = de.Columns.Values.Where(x => x.IsReference == false).OrderBy(x => x.ID).Select(x => e.FieldData.ContainsKey(x.ID) ? (e.FieldData[x.ID].DataValue != null ? e.FieldData[x.ID].DataValue.ToString() : "") : "").ToArray(),
                    ReferenceValues = de.Columns.Values.Where(x => x.IsReference == true).OrderBy(x => x.ID).Select(x => e.FieldData.ContainsKey(x.ID) ? (e.FieldData[x.ID].DataValue == null || ((List<Guid>)e.FieldData[x.ID].DataValue) == null ? new Guid[] { } : ((List<Guid>)e.FieldData[x.ID].DataValue).ToArray()) : new Guid[] { }).ToArray()
                };
                return result;
            }
            else return null;
        }

        /// <summary>
        /// The inner join on Definitions drops entities whose type has no definition. Results
        /// follow the input order, because LINQ Join preserves the order of the outer sequence.
        /// Reading Definitions may trigger a fetch from the hub.
        /// </summary>
        private List<RSEntity> ConvertToRSEntityList(List<global::Library.Data.RSProtoEntity> list)
        {
            var result = new List<RSEntity>();

            var tList = list.Join(Definitions, e => e.EntityTypeId, d => d.ID, (e, d) => new { Entity = e, Definition = d }).ToList();
            foreach (var x in tList)
            {

                var entity = new RSEntity();
                entity.Id = x.Entity.Id;
                entity.EntityTypeId = x.Entity.EntityTypeId;
                entity.BaseTypeId = x.Definition.BaseTypeID;
                var fields = x.Definition.Columns.Values.Where(y => y.IsReference == false).OrderBy(y => y.ID).ToList();
                var refields = x.Definition.Columns.Values.Where(y => y.IsReference == true).OrderBy(y => y.ID).ToList();
                // The loop bound is the shorter of the column list and the value array, so surplus
                // values or columns are ignored rather than causing an exception.
                for (int i = 0; i < fields.Count && i < x.Entity.Values.Length; i++)
                {
                    var fielddata = new RSField();
                    fielddata.DataValue = x.Entity.Values[i];
                    fielddata.FieldDefinitionId = fields[i].ID;
                    entity.FieldData.Add(fields[i].ID, fielddata);
                }

                for (int i = 0; i < refields.Count && i < x.Entity.ReferenceValues.Length; i++)
                {
                    var fielddata = new RSField();
                    fielddata.DataValue = x.Entity.ReferenceValues[i].ToList();
                    fielddata.FieldDefinitionId = refields[i].ID;
                    entity.FieldData.Add(refields[i].ID, fielddata);
                }

                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// Same mapping as the proto overload, applied to RSSlimEntity lines parsed from a zipped
        /// model packet.
        /// </summary>
        private List<RSEntity> ConvertToRSEntityList(List<RSSlimEntity> list)
        {
            var result = new List<RSEntity>();

            var tList = list.Join(Definitions, e => e.EntityTypeId, d => d.ID, (e, d) => new { Entity = e, Definition = d }).ToList();
            foreach (var x in tList)
            {

                var entity = new RSEntity();
                entity.Id = x.Entity.Id;
                entity.EntityTypeId = x.Entity.EntityTypeId;
                entity.BaseTypeId = x.Definition.BaseTypeID;
                var fields = x.Definition.Columns.Values.Where(y => y.IsReference == false).OrderBy(y => y.ID).ToList();
                var refields = x.Definition.Columns.Values.Where(y => y.IsReference == true).OrderBy(y => y.ID).ToList();
                for (int i = 0; i < fields.Count && i < x.Entity.Values.Length; i++)
                {
                    var fielddata = new RSField();
                    fielddata.DataValue = x.Entity.Values[i];
                    fielddata.FieldDefinitionId = fields[i].ID;
                    entity.FieldData.Add(fields[i].ID, fielddata);
                }

                for (int i = 0; i < refields.Count && i < x.Entity.ReferenceValues.Length; i++)
                {
                    var fielddata = new RSField();
                    fielddata.DataValue = x.Entity.ReferenceValues[i].ToList();
                    fielddata.FieldDefinitionId = refields[i].ID;
                    entity.FieldData.Add(refields[i].ID, fielddata);
                }

                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// The hub is not contacted. The version comes from TypeHelper.
        /// </summary>
        public override string GetVersion(RSHubConnection hub)
        {
            return TypeHelper.GetFullVersion();
        }

        /// <summary>
        /// A private field that ConnectToHub locks on, so that reconnects on this instance are
        /// serialized.
        /// </summary>
        private string connectLock = "_lock_";

        /// <summary>
        /// Static factories for the WCF bindings and endpoint addresses that ConnectToHub and
        /// ConnectToMetaServer use.
        /// </summary>
        public class ServiceHelper
        {
            /// <summary>
            /// Plain HTTP with text encoding. The message size limit is 2147483647, that is
            /// Int32.MaxValue, so large packets are not rejected by size. All four timeouts are ten
            /// minutes.
            /// </summary>
            public static CustomBinding CreateDefaultBinding()
            {
                var transport = new HttpTransportBindingElement();
                transport.MaxBufferSize = Int32.MaxValue;
                transport.MaxReceivedMessageSize = 2147483647;
                transport.MaxBufferSize = Int32.MaxValue;
                var basic = new BasicHttpBinding();

                basic.MaxBufferSize = Int32.MaxValue;
                basic.MaxReceivedMessageSize = 2147483647;






                TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement();






                CustomBinding result = new CustomBinding(encoding, transport);
                TimeSpan timeOut = new TimeSpan(0, 10, 0);

                result.OpenTimeout = timeOut;
                result.ReceiveTimeout = timeOut;
                result.SendTimeout = timeOut;
                result.CloseTimeout = timeOut;

                return result;
            }

            /// <summary>
            /// HTTPS with text encoding. The one argument sets all four timeouts; ConnectToHub
            /// passes 60000, which gives 60 seconds each.
            /// </summary>
            public static CustomBinding CreateDefaultHttpsBinding(int timeOutInMilliSeconds)
            {
                var transport = new HttpsTransportBindingElement();
                transport.MaxBufferSize = Int32.MaxValue;
                transport.MaxReceivedMessageSize = 2147483647;
                transport.MaxBufferSize = Int32.MaxValue;

                TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement();

                CustomBinding result = new CustomBinding(encoding, transport);
                TimeSpan timeOut = TimeSpan.FromMilliseconds(timeOutInMilliSeconds);
                result.OpenTimeout = timeOut;
                result.ReceiveTimeout = timeOut;
                result.SendTimeout = timeOut;
                result.CloseTimeout = timeOut;

                return result;
            }

            /// <summary>
            /// TCP with binary encoding. Open and close timeouts are 5 seconds, while send and
            /// receive get 120 seconds. This limits how long an unreachable port in ConnectToHub's
            /// scan can take to open.
            /// </summary>
            public static CustomBinding CreateDefaultTCPBinding()
            {
                var transport = new TcpTransportBindingElement();
                transport.MaxBufferSize = Int32.MaxValue;
                transport.MaxReceivedMessageSize = 2147483647;
                transport.MaxBufferSize = Int32.MaxValue;

                BinaryMessageEncodingBindingElement encoding = new BinaryMessageEncodingBindingElement();

                CustomBinding result = new CustomBinding(encoding, transport);
                TimeSpan timeOut = TimeSpan.FromMilliseconds(120000);
                result.OpenTimeout = TimeSpan.FromMilliseconds(5000);
                result.ReceiveTimeout = timeOut;
                result.SendTimeout = timeOut;
                result.CloseTimeout = TimeSpan.FromMilliseconds(5000);

                return result;
            }

            /// <summary>
            /// new Uri throws UriFormatException for a malformed URL, for example a hub URL
            /// containing characters that are invalid in a host name. ConnectToHub's outer handler
            /// catches that exception and logs it.
            /// </summary>
            public static EndpointAddress CreateEndpoint(string url)
            {
                Uri uri = new Uri(url);
                return new EndpointAddress(uri);
            }
        }
    }
}
