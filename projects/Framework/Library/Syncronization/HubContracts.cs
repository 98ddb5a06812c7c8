using System;
using System.Collections.Generic;
using System.ServiceModel;
using DataRepositoryShared.Syncronization;
using Library.Data;

namespace Library.Syncronization
{
    /// <summary>
    /// The hub's service contract, as the sync clients call it (SyncClientWCF.RSProductionServer,
    /// WCF.RSProductionServer): the operations the hub serves.
    /// </summary>
    [ServiceContract]
    public interface IRSProductionSystemService
    {
        [OperationContract] bool AddNewChangeItem(ChangeBase NewChange, long InstallationID);
        [OperationContract] bool AddNewChangeItems(List<ChangeBase> NewChanges, long InstallationID);
        [OperationContract] bool AddNewChangeItemsProto(List<ChangeBaseProto> NewChanges, Guid SourceClientID, Guid SourceID, long InstallationID);
        [OperationContract] bool AddNewChangeRecieved(Guid NewChange, Guid ClientID, long InstallationID);
        [OperationContract] Guid AuthenticateUser(string userName, string password, long InstallationID);
        [OperationContract] CheckInMessage ClientCheckIn(Guid ClientID, DateTime LastChangeUpdate, long InstallationID, List<Guid> SeenChanges);
        [OperationContract] CheckInMessageProto ClientCheckInProto(Guid ClientID, DateTime LastChangeUpdate, List<Guid> SeenChanges, string version);
        [OperationContract] bool DisconnectClient(Guid ClientID);
        [OperationContract] SyncronizationSettings GetCurrentSettings(long InstallationID);
        [OperationContract] List<RSMetaEntity> GetDefinitions(long InstallationID);
        [OperationContract] List<RSProtoEntity> GetModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, Guid LoadSessionID, Guid ModuleID);
        [OperationContract] int GetModelSize(int LoadType, long InstallationID, Guid LoadSessionID, Guid ModuleID);
        [OperationContract] string GetVersion(long installationID);
        [OperationContract] DateTime GetServerTime();
        [OperationContract] long GetInstallationNumber();
        [OperationContract] byte[] GetZippedModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, Guid LoadSessionID, Guid ModuleID);
        [OperationContract] byte[] GetZippedDefinitions(long InstallationID);
        [OperationContract] int GetWebInterfaceVersion();
    }

    /// <summary>The policy files the hub hands to browser clients; the hub serves none here.</summary>
    [ServiceContract]
    public interface IPolicyRetriever
    {
    }

    /// <summary>The hub's RESTful data service; the hub serves none of its operations here.</summary>
    [ServiceContract]
    public interface IRSProductionSystemRestFulDataService
    {
    }

    /// <summary>When a client last checked in.</summary>
    public class ClientCheckInItem
    {
        public Guid ClientID { get; set; }
        public DateTime LastDate { get; set; }
    }

    /// <summary>The model items one module was sent, per load phase, in its load session.</summary>
    public class LoadSessionCacheItem
    {
        public DateTime LastUse { get; set; }
        public Guid LoadSessionID { get; set; }
        public Guid ModuleID { get; set; }
        public Dictionary<int, List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>> LoadTypeCache { get; } = new Dictionary<int, List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>>();
    }
}

namespace Library.Syncronization
{
    /// <summary>The hub service's settings that hold for every call.</summary>
    public static class WCFServiceInstance
    {
        /// <summary>Calls are served without the caller's authentication (the sync client's setting).</summary>
        public static bool DisableAuthentication { get; set; }
    }
}
