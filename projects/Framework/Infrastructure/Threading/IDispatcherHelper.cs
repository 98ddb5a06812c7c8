/*
 * Declares ways to run an action on the WPF GUI thread, optionally at a given DispatcherPriority,
 * with or without a lock string and a callback for when it times out.
 */
using System;
using System.Windows.Threading;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Threading
{
    /// <summary>
    /// Runs work on the GUI thread.
    /// </summary>
    public interface IDispatcherHelper
    {
        void Invoke(Action action);
        void Invoke(Action action, DispatcherPriority priority);
        /// <summary>
        /// The timeout defaults to 60000 ms, one minute.
        /// </summary>
        void InvokeSynchronized(Action action, int timeoutInMs = 60000);
        void InvokeSynchronized(Action action, DispatcherPriority priority, int timeoutInMs = 60000);
        bool RunningInGuiThread();
        void InvokeLocked(Action action, string lockString, int timeout = 0, Action timedOut = null);
    }
}
