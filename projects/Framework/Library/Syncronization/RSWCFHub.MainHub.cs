/*
 * The hub stands in for the hub above it, answering its own sync engine's upward calls from local
 * state. Settings and definitions are its current ones, and model packages are pages of its entity
 * list. A change sent up goes into the hub's own AddNewChangeItems, but only while RecieveChanges
 * is set. Check-in returns null. Disconnects, reset requests and acknowledgments do nothing or
 * report success, and log calls go to the hub's log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace Library.Syncronization
{
    /// <summary>
    /// The hub is the main hub of its clients: the sync engine's calls to a hub above it are
    /// answered from the hub's own state; its own changes it takes in as a client's, once it
    /// takes changes in.
    /// </summary>
    public partial class RSWCFHub
    {
        public override SyncronizationSettings GetCurrentSettingsFromHub(RSHubConnection Hub, long InstallationID) { return CurrentSettings; }
        public override List<RSMetaEntity> GetDefinitionsFromHub(RSHubConnection Hub) { return GetCurrentDefinitions(); }
        public override List<RSMetaEntity> GetZippedDefinitionsFromHub(RSHubConnection Hub) { return GetCurrentDefinitions(); }
        /// <summary>
        /// Pages the hub's entity list; LoadType, session and module are ignored. Example:
        /// PacketNumber 2 with PacketSize 100 returns entities 200 to 299, and a page past the end
        /// is empty.
        /// </summary>
        public override List<RSEntity> GetModelPackage(RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID) { return Entities.GetList().Skip(PacketNumber * PacketSize).Take(PacketSize).ToList(); }
        /// <summary>
        /// Returns an already completed task, so nothing is fetched.
        /// </summary>
        public override Task GetZippedModelPackage(RSHubConnection Hub, int PacketNumber, int PacketSize, int LoadType, Guid LoadSessionID, Guid ModuleID, long NumberOfPackets, DateTime SessionStart, DateTime PacketStart) { return Task.FromResult(0); }
        /// <summary>
        /// Only load type 0 has a size, the number of entities; every other phase reports 0 items.
        /// </summary>
        public override long GetModelSize(RSHubConnection Hub, int LoadType, Guid LoadSessionID, Guid ModuleID) { return LoadType == 0 ? Entities.GetList().Count : 0; }
        public override CheckInMessage SendCheckInMessageToHub(RSHubConnection Hub, DateTime LastChangeUpdate, List<Guid> SeenChanges) { return null; }
        /// <summary>
        /// The &amp;&amp; short-circuits: with RecieveChanges false the changes are not stored and
        /// false is returned.
        /// </summary>
        public override bool SendNewChangeToHub(RSHubConnection Hub, List<ChangeBase> changes) { return RecieveChanges && AddNewChangeItems(changes, InstallationID); }
        public override bool SendChangeRecievedToHub(RSHubConnection Hub, Guid RecievedChangeID) { return true; }
        public override DateTime SendGetServerTimeMessageToHub(RSHubConnection Hub) { return ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now; }
        public override void SendDisconnectMessageToHub(RSHubConnection Hub) { }
        public override void SendRequestDataModelResetToHub(RSHubConnection Hub) { }
        public override void SendRequestDefinitionModelResetToHub(RSHubConnection Hub) { }
        public override void SendResetChangesOnClientToHub(RSHubConnection Hub) { }
        public override int GetWebInterfaceVersion(RSHubConnection Hub) { return 0; }
        /// <summary>
        /// The version is the assembly version of the hub's own type.
        /// </summary>
        public override string GetVersion(RSHubConnection hub) { return GetType().Assembly.GetName().Version.ToString(); }
        public override void LogMessage(LogItemType type, string msg, [CallerMemberName] string section = "") { log.Write(type, msg, section); }
        public override void LogMessage(LogItemType type, Exception ex, [CallerMemberName] string section = "") { log.Write(type, ex, section); }
    }
}
