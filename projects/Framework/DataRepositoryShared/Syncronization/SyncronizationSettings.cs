using System;
using System.Collections.Generic;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// The synchronisation state a store keeps between runs: its installation, the hubs it knows,
    /// the clients that have checked in and the model it holds.
    /// </summary>
    public class SyncronizationSettings
    {
        public long InstallationID { get; set; }
        public List<RSHubConnection> KnownHubs { get; set; } = new List<RSHubConnection>();
        public List<Guid> KnownClients { get; set; } = new List<Guid>();
        public CurrentModelSettings CurrentModel { get; set; } = new CurrentModelSettings();
    }

    /// <summary>
    /// The address (host[:port]) of a hub that a client synchronises with.
    /// </summary>
    public class RSHubConnection
    {
        public string URL { get; set; }
    }
}
