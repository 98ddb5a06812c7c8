/*
 * Hosts the hub as one WCF service instance that takes concurrent calls. Initialize sets Current
 * and starts the server; Disconnect aborts every open host, after which ControlServerStatus
 * throws. The clients' service operations reuse the answers the hub gives its own sync engine. The
 * heavy operations each run under a semaphore, and model items come from a per-module load-session
 * cache before being turned into wire-form entities. The remaining methods convert changes,
 * updates and entities between the hub's model and the proto wire forms, in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;
using Library.DataRepositoryShared.Syncronization.Changes;
using Library.Syncronization.WCF;

namespace Library.Syncronization
{
    /// <summary>
    /// The hub's service: one instance serves every call, on the address the sync clients use
    /// (http(s)://host:port/{installation}/RSProductionServer/).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class RSWCFHub
    {
        /// <summary>
        /// The idle time after which ClearOldCache drops a load session.
        /// </summary>
        static readonly TimeSpan LoadSessionLifetime = TimeSpan.FromHours(1);
        ServiceHost httpsHostService;

        /// <summary>Starting the connection starts the hub's service.</summary>
        public override void Initialize(long InstallationID)
        {
            // The base setup runs before Current is set and the server starts. serverStarted is
            // only set once StartServer returns, so a failed start leaves the hub reported as not
            // started.
            base.Initialize(InstallationID);
            Current = this;
            StartServer(InstallationID, UseTCP, PortNumber);
            serverStarted = true;
        }

        /// <summary>Disconnecting the hub also stops its service.</summary>
        public override void Disconnect()
        {
            base.Disconnect();
            // Only hosts that were opened are aborted; Abort ends a WCF host at once, without
            // waiting for calls in flight.
            foreach (var host in new[] { hostService, httpsHostService }.Where(x => x != null))
                host.Abort();
            serverStarted = false;
        }

        void ControlServerStatus()
        {
            if (!serverStarted)
                throw new Exception("Server not started");
        }

        /// <summary>Plain HTTP on the port, or on the port + 1 when HTTPS has it.</summary>
        void StartHttpService(long installationID, bool useTCP, int tcpPort)
        {
            // Example: with PortNumber 8000 and a certificate thumbprint, HTTPS takes 8000 and
            // plain HTTP 8001; without a thumbprint, HTTP takes 8000.
            var port = string.IsNullOrEmpty(CertificateThumbprint) ? PortNumber : PortNumber + 1;
            hostService = OpenHost(new HttpTransportBindingElement(), "http://localhost:" + port + "/" + installationID + "/RSProductionServer/");
        }

        void StartHttpsService(long installationID, bool useTCP, int tcpPort)
        {
            httpsHostService = OpenHost(new HttpsTransportBindingElement(), "https://localhost:" + PortNumber + "/" + installationID + "/RSProductionServer/");
        }

        ServiceHost OpenHost(HttpTransportBindingElement transport, string address)
        {
            // Both size limits are raised to int.MaxValue so that large model packages and
            // definition sets are not rejected by WCF's default message limits.
            transport.MaxBufferSize = int.MaxValue;
            transport.MaxReceivedMessageSize = int.MaxValue;
            // The host is given this instance itself, which matches the single-instance service
            // behavior: every call reaches the same object.
            var host = new ServiceHost(this, new Uri(address));
            // The empty relative address makes the base address itself the endpoint.
            host.AddServiceEndpoint(typeof(IRSProductionSystemService), new CustomBinding(new TextMessageEncodingBindingElement(), transport), "");
            // HttpsTransportBindingElement derives from HttpTransportBindingElement, so this test
            // picks out the HTTPS host. Its certificate is looked up by thumbprint in the local
            // machine's personal store.
            if (transport is HttpsTransportBindingElement)
                host.Credentials.ServiceCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByThumbprint, CertificateThumbprint);
            host.Open();
            return host;
        }

        public long GetInstallationNumber()
        {
            return InstallationID;
        }

        // The other calls of the sync clients, answered as the hub answers its own sync engine;
        // the calls for definitions, model sizes and packages each wait at their limit.
        public SyncronizationSettings GetCurrentSettings(long InstallationID) { return GetCurrentSettingsFromHub(Hub, InstallationID); }
        public List<RSMetaEntity> GetDefinitions(long InstallationID) { return Limited(definitionSemaphore, GetCurrentDefinitions); }
        public string GetVersion(long installationID) { return GetVersion(Hub); }
        public DateTime GetServerTime() { return SendGetServerTimeMessageToHub(Hub); }
        public int GetWebInterfaceVersion() { return GetWebInterfaceVersion(Hub); }
        /// <summary>
        /// The size is the count of cached items for this module, session and load type, so it
        /// matches what the module's packets page through.
        /// </summary>
        public int GetModelSize(int LoadType, long InstallationID, Guid LoadSessionID, Guid ModuleID) { return Limited(modelSizeRequestLimit, () => GetCurrentModelFromCache(LoadType, LoadSessionID, ModuleID).Count); }
        public List<RSProtoEntity> GetModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, Guid LoadSessionID, Guid ModuleID) { return Limited(getModelPackage, () => ModelPackage(PacketNumber, PacketSize, LoadType, LoadSessionID, ModuleID)); }

        /// <summary>The definitions as the clients read them back: each one's xml, one after the other, zipped.</summary>
        public byte[] GetZippedDefinitions(long InstallationID)
        {
            // The definitions' xml is concatenated with no separator between them.
            return Limited(zippedDefinitionSemaphore, () => GZipHelpers.Zip(string.Concat(GetCurrentDefinitions().Select(x => x.ToXml()))));
        }

        /// <summary>A model package as the clients read it back: one slim entity's xml a line, zipped.</summary>
        public byte[] GetZippedModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, Guid LoadSessionID, Guid ModuleID)
        {
            // Each entity is copied into a slim form carrying only id, type, values and
            // references; the entities are joined one per line with "\n".
            return Limited(getZippedModelPackage, () => GZipHelpers.Zip(string.Join("\n", ModelPackage(PacketNumber, PacketSize, LoadType, LoadSessionID, ModuleID)
                .Select(x => new RSSlimEntity() { Id = x.Id, EntityTypeId = x.EntityTypeId, Values = x.Values, ReferenceValues = x.ReferenceValues }.ToXml()))));
        }

        /// <summary>One packet of the items a module gets in the load phase.</summary>
        List<RSProtoEntity> ModelPackage(int packetNumber, int packetSize, int loadType, Guid loadSessionID, Guid moduleID)
        {
            // The whole cached list goes to the converter along with the page. Example: packet 3
            // of size 50 holds items 150 to 199; the last packet may be shorter.
            var all = GetCurrentModelFromCache(loadType, loadSessionID, moduleID);
            return ConvertToProtoEntities(all, all.Skip(packetNumber * packetSize).Take(packetSize).ToList(), false);
        }

        static T Limited<T>(Semaphore limit, Func<T> call)
        {
            // Blocks until the semaphore has a free slot, so each call type runs at most as often
            // at once as its semaphore allows.
            limit.WaitOne();
            try
            {
                return call();
            }
            finally
            {
                // Releasing in finally returns the slot even when the call throws; otherwise each
                // failure would shrink the limit for good.
                limit.Release();
            }
        }

        IDataModel GetDataModel()
        {
            // Returns null when there is no current system. The explicit cast throws if the server
            // client is not an IServerClient.
            return CurrentSystem == null ? null : (IDataModel)((IServerClient)CurrentSystem.ServerClient).GetDataModel();
        }

        void Log(string message, LogItemType type)
        {
            // Every message is logged under the fixed section "RSWCFHub" instead of the caller's
            // name.
            LogMessage(type, message, "RSWCFHub");
        }

        /// <summary>Load sessions not used for an hour are dropped.</summary>
        void ClearOldCache()
        {
            // The candidates are listed first and removed by their ModuleID afterwards. The test
            // is strictly greater: a session idle exactly one hour stays, one idle 61 minutes
            // goes.
            foreach (var session in loadSessionCache.GetList().Where(x => DateTime.Now - x.LastUse > LoadSessionLifetime).ToList())
                loadSessionCache.RemoveItem(session.ModuleID);
        }

        /// <summary>The changes are sent to the clients as they were taken in.</summary>
        List<ChangeBase> ConvertChanges(IEnumerable<ChangeBase> changes)
        {
            // Returns a new list, so the caller holds its own copy of the changes.
            return changes.ToList();
        }

        /// <summary>
        /// A change in its wire form, as its source sent it; null when the entity type of a new
        /// entity is unknown here.
        /// </summary>
        ChangeBase ConvertToChangeBase(ChangeBaseProto change, Guid sourceClientID, Guid sourceID)
        {
            // The source client and source IDs come from the call's arguments, not from the proto
            // change.
            var output = new ChangeBase() { Id = change.Id, ChangeDate = change.ChangeDate, EntityInstanceID = change.EntityInstanceID, SourceClientID = sourceClientID, Source = sourceID };
            if (change is ChangeBaseProtoField)
            {
                output.FieldID = ((ChangeBaseProtoField)change).FieldID;
                output.Value = ((ChangeBaseProtoField)change).Value;
            }
            else if (change is ChangeBaseProtoReference)
            {
                var reference = (ChangeBaseProtoReference)change;
                output.FieldID = reference.FieldID;
                // A reference change carries only a flag: true becomes Add, false becomes Remove.
                output.Mode = reference.Add ? ReferenceChangeMode.Add : ReferenceChangeMode.Remove;
                output.ReferenceID = reference.ReferenceID;
            }
            else if (change is ChangeBaseProtoDelete)
            {
                var entity = ((ChangeBaseProtoDelete)change).NewEntity;
                output.EntityTypeID = entity.EntityTypeId;
                // A delete arrives as the entity's id and type only and becomes a disabled entity.
                // ConvertToChangeBaseProto turns a disabled entity back into a delete.
                output.NewEntity = new RSEntity() { Id = entity.Id, EntityTypeId = entity.EntityTypeId, Disabled = true };
            }
            else
            {
                // Any proto change not matched above is cast as a new-entity change; a different
                // subtype would throw here.
                var entity = ((ChangeBaseProtoNewEntity)change).NewEntity;
                var definition = GetCurrentDefinitions().FirstOrDefault(x => x.ID == entity.EntityTypeId);
                if (definition == null)
                    return null;
                output.EntityTypeID = ((ChangeBaseProtoNewEntity)change).EntityTypeID;
                output.NewEntity = new RSEntity() { Id = entity.Id, EntityTypeId = entity.EntityTypeId, BaseTypeId = definition.BaseTypeID };
                // Fields and references are ordered by ID. This is the order
                // ConvertToRSProtoEntity writes them in, so values are matched to fields by
                // position.
                var fields = definition.Columns.Values.Where(x => !x.IsReference).OrderBy(x => x.ID).ToList();
                var references = definition.Columns.Values.Where(x => x.IsReference).OrderBy(x => x.ID).ToList();
                // Stops at whichever runs out first. Example: three fields and two values set the
                // first two fields and leave the third absent; a null Values array adds nothing.
                for (int i = 0; i < fields.Count && entity.Values != null && i < entity.Values.Length; i++)
                    output.NewEntity.FieldData.Add(fields[i].ID, new RSField() { FieldDefinitionId = fields[i].ID, DataValue = entity.Values[i] });
                // Reference arrays are stored as List<Guid>, the type ConvertToRSProtoEntity
                // checks for when sending.
                for (int i = 0; i < references.Count && entity.ReferenceValues != null && i < entity.ReferenceValues.Length; i++)
                    output.NewEntity.FieldData.Add(references[i].ID, new RSField() { FieldDefinitionId = references[i].ID, DataValue = entity.ReferenceValues[i].ToList() });
            }
            return output;
        }

        ChangeBaseProto ConvertToChangeBaseProto(ChangeBase change)
        {
            ChangeBaseProto output;
            // The kinds are tested in this order. With no new entity and no reference mode, it is
            // a field change whose value is sent as a string, or null. With no new entity
            // otherwise, it is a reference change. A disabled entity is a delete, and anything
            // else is a new entity.
            if (change.NewEntity == null && change.Mode == ReferenceChangeMode.None)
                output = new ChangeBaseProtoField() { FieldID = change.FieldID, Value = change.Value == null ? null : change.Value.ToString() };
            else if (change.NewEntity == null)
                output = new ChangeBaseProtoReference() { FieldID = change.FieldID, Add = change.Mode == ReferenceChangeMode.Add, ReferenceID = change.ReferenceID };
            else if (change.NewEntity.Disabled)
                output = new ChangeBaseProtoDelete() { NewEntity = new RSProtoEntity() { Id = change.EntityInstanceID, EntityTypeId = change.EntityTypeID } };
            else
                output = new ChangeBaseProtoNewEntity() { EntityTypeID = change.EntityTypeID, NewEntity = ConvertToRSProtoEntity(change.NewEntity) };
            // Source IDs are not carried in the wire form; only id, date and entity instance are
            // common to all kinds.
            output.Id = change.Id;
            output.ChangeDate = change.ChangeDate;
            output.EntityInstanceID = change.EntityInstanceID;
            return output;
        }

        ChangeUpdateProto ConvertToChangeUpdateProto(ChangeUpdate update)
        {
            return new ChangeUpdateProto() { ChangeID = update.ChangeID, EventType = update.EventType, EventDate = update.EventDate, Message = update.Message };
        }

        /// <summary>
        /// An entity in its wire form: the values of its fields and the ids of its references,
        /// each in the order of their field ids, as the clients read them back.
        /// </summary>
        RSProtoEntity ConvertToRSProtoEntity(RSEntity entity)
        {
            var definition = GetCurrentDefinitions().FirstOrDefault(x => x.ID == entity.EntityTypeId);
            // With no definition for the type, the columns list is empty and both value arrays
            // come out empty.
            var columns = definition == null ? new List<RSMetaField>() : definition.Columns.Values.OrderBy(x => x.ID).ToList();
            // A missing field and a null value both go out as an empty string. Reference data
            // counts only when it is a List<Guid>; anything else gives an empty array.
            return new RSProtoEntity()
            {
                Id = entity.Id,
                EntityTypeId = entity.EntityTypeId,
                Values = columns.Where(x => !x.IsReference).Select(x => entity.FieldData.ContainsKey(x.ID) && entity.FieldData[x.ID].DataValue != null ? entity.FieldData[x.ID].DataValue.ToString() : "").ToArray(),
                ReferenceValues = columns.Where(x => x.IsReference).Select(x => entity.FieldData.ContainsKey(x.ID) && entity.FieldData[x.ID].DataValue is List<Guid> ? ((List<Guid>)entity.FieldData[x.ID].DataValue).ToArray() : new Guid[0]).ToArray()
            };
        }

        /// <summary>
        /// A model item in its wire form, its values serialized; with excludeNotNeeded the
        /// calculated fields are sent empty.
        /// </summary>
        RSProtoEntity ConvertToRSProtoEntity(SerializeHelper serializer, IRSProxyItem item, bool excludeNotNeeded)
        {
            // Each column's value is read from the item property named by its caption with illegal
            // characters removed, in field-ID order.
            var columns = item.MetaEntity.Columns.Values.OrderBy(x => x.ID).ToList();
            return new RSProtoEntity()
            {
                Id = item.ID,
                EntityTypeId = item.EntityTypeID,
                Values = columns.Where(x => !x.IsReference).Select(x => excludeNotNeeded && x.IsCalculated ? "" : serializer.SerializeObject((object)TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(x.Caption)))).ToArray(),
                ReferenceValues = columns.Where(x => x.IsReference).Select(x => References(item, x)).ToArray()
            };
        }

        static Guid[] References(IRSProxyItem item, RSMetaField field)
        {
            // A reference collection yields all its items' IDs and a single item yields its one
            // ID; anything else, null included, yields an empty array.
            var value = TypeHelper.GetProperty(item, TypeHelper.RemoveIllegalChars(field.Caption));
            if (value is RSReferenceCollectionBase)
                return ((RSReferenceCollectionBase)value).Select(x => x.ID).ToArray();
            return value is IRSProxyItem ? new[] { ((IRSProxyItem)value).ID } : new Guid[0];
        }
    }
}
