namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// Sent by the sync client on its messenger after each round: how many of its own changes
    /// wait for the server, have failed or are overdue, and whether the server is reachable.
    /// </summary>
    public class SyncStatusMessage
    {
        public bool LocalOnly { get; set; }
        public bool ConnectionActive { get; set; }
        public long NumberOfPendingChanges { get; set; }
        public long NumberOfErrorChanges { get; set; }
        public long NumberOfOverdueChanges { get; set; }
        public long LongestChangeDelaySeconds { get; set; }
    }
}
