namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// The kind of a log entry; Trace and Debug entries are written only in diagnostic mode.
    /// </summary>
    public enum LogItemType
    {
        Trace,
        Debug,
        Info,
        Information,
        Message,
        Notification,
        ConnectionMessage,
        Warning,
        Error,
        Failure,
        UnhandledException,
        Critical
    }
}
