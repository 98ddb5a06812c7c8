/*
 * Typed WCF proxy for IRSProductionSystemService, built on ClientBase with a binding and address
 * that the caller supplies. Every method hands its arguments unchanged to the operation of the
 * same name on ClientBase's Channel and returns that result. The class keeps no state of its own
 * beyond the channel. ClientBase opens the channel on the first call, and faults or communication
 * exceptions reach the caller unchanged.
 */
using DataRepositoryShared.Syncronization;
using Library.Data;

namespace WCF.RSProductionServer
{
    /// <summary>
    /// The proxy of the hub's service contract on a binding and address the caller chooses; each
    /// call goes over the channel of the contract.
    /// </summary>
    public class RSProductionSystemServiceClient : System.ServiceModel.ClientBase<IRSProductionSystemService>
    {
        /// <summary>
        /// This ClientBase constructor takes the binding and address as given and reads no endpoint
        /// settings from configuration.
        /// </summary>
        public RSProductionSystemServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// The wrappers add no checks, so null arrays or unknown IDs go to the service as they are.
        /// </summary>
        public bool AddNewChangeItems(ChangeBase[] NewChanges, long InstallationID) { return Channel.AddNewChangeItems(NewChanges, InstallationID); }
        public bool AddNewChangeRecieved(System.Guid NewChange, System.Guid ClientID, long InstallationID) { return Channel.AddNewChangeRecieved(NewChange, ClientID, InstallationID); }
        public SyncronizationSettings GetCurrentSettings(long InstallationID) { return Channel.GetCurrentSettings(InstallationID); }
        /// <summary>
        /// ClientCheckIn identifies the installation by InstallationID, while ClientCheckInProto
        /// below takes a version string in its place.
        /// </summary>
        public CheckInMessage ClientCheckIn(System.Guid ClientID, System.DateTime LastChangeUpdate, long InstallationID, System.Guid[] SeenChanges) { return Channel.ClientCheckIn(ClientID, LastChangeUpdate, InstallationID, SeenChanges); }
        public CheckInMessageProto ClientCheckInProto(System.Guid ClientID, System.DateTime LastChangeUpdate, System.Guid[] SeenChanges, string version) { return Channel.ClientCheckInProto(ClientID, LastChangeUpdate, SeenChanges, version); }
        public RSMetaEntity[] GetDefinitions(long InstallationID) { return Channel.GetDefinitions(InstallationID); }
        public RSProtoEntity[] GetModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID) { return Channel.GetModelPackage(PacketNumber, PacketSize, LoadType, InstallationID, LoadSessionID, ModuleID); }
        /// <summary>
        /// Takes the same load type, session and module arguments as the package calls, presumably
        /// so a caller can size its paging before fetching packets.
        /// </summary>
        public int GetModelSize(int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID) { return Channel.GetModelSize(LoadType, InstallationID, LoadSessionID, ModuleID); }
        public System.Guid AuthenticateUser(string userName, string password, long InstallationID) { return Channel.AuthenticateUser(userName, password, InstallationID); }
        public System.DateTime GetServerTime() { return Channel.GetServerTime(); }
        public long GetInstallationNumber() { return Channel.GetInstallationNumber(); }
        public bool DisconnectClient(System.Guid ClientID) { return Channel.DisconnectClient(ClientID); }
        /// <summary>
        /// The zipped variants return raw bytes instead of entities, which leaves unpacking to the
        /// caller.
        /// </summary>
        public byte[] GetZippedModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID) { return Channel.GetZippedModelPackage(PacketNumber, PacketSize, LoadType, InstallationID, LoadSessionID, ModuleID); }
        public byte[] GetZippedDefinitions(long InstallationID) { return Channel.GetZippedDefinitions(InstallationID); }
        public int GetWebInterfaceVersion() { return Channel.GetWebInterfaceVersion(); }
    }
}
