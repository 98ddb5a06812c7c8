using System;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// A client registered with a hub, as the hub's contract names it among the types it
    /// exchanges (the counterpart of RSHubConnection).
    /// </summary>
    public class RSClientConnection
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}
