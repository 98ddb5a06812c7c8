/*
 * Declares the calls through which the client reports what happens, for the statistics view. Most
 * of them take no argument. The sync calls take a long amount, and the web service waiting time
 * takes milliseconds as a double. The two SetEventDispatcher calls take an int amount.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Counts what the client does (items, scripts, workflows, sync calls) for the statistics view.
    /// </summary>
    public interface IClientStatisticService
    {
        bool NotifyEnabled { get; set; }
        /// <summary>
        /// Read-only here; the interface changes it only through Enable and Disable.
        /// </summary>
        bool Enabled { get; }
        /// <summary>
        /// Typed dynamic, so callers bind its members at run time, and a wrong member name fails
        /// only when it is read.
        /// </summary>
        dynamic CurrentItem { get; }
        void UpdateEnvironmentVariables();
        void EventThrown();
        void WorkflowExecuted();
        void WorkflowExecutionFailed();
        void ExceptionThrown();
        void PythonScriptExecuted();
        void PythonScriptExecutionFailed();
        void ItemCreated();
        void ItemSaved();
        void NewItemSaved();
        void ItemDeleted();
        void Enable();
        void Disable();
        void GetCurrentSettingsExecuted();
        void GetDefinitionsFromHubExecuted();
        void GetModelPackageExecuted();
        void GetModelSizeExecuted();
        void SendChangeRecievedExecuted();
        void SendCheckInMessageExecuted();
        void SendGetServerTimeExecuted();
        void SendNewChangesExecuted();
        void SendResetChangesOnClientExecuted();
        void SyncClientChangesRecievedExecuted(long amount);
        void SyncClientChangesResentExecuted(long amount);
        void SyncClientChangesSentExecuted(long amount);
        void OEEItemCalculated();
        void WebserviceCallFailed();
        void WebserviceTotalCalls();
        void WebserviceTotalWaitingTime(double milliseconds);
        void SetEventDispatcherQueue(int amount);
        void SetEventDispatcherWorkerThreads(int amount);
    }
}
