/*
 * Runs actions straight away on the calling thread. Every Invoke and InvokeSynchronized overload
 * ignores its priority and timeout arguments. InvokeLocked serializes actions across threads and
 * processes with named system mutexes, made once per lock string and kept in a static dictionary
 * for reuse.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.Collections.Generic;
using System.Threading;

namespace ALNEVIO.RSProduction.Framework
{
    public class DispatcherHelper : IDispatcherHelper
    {
        public void Invoke(Action action)
        {
            action();
        }

        public void Invoke(Action action, DispatcherPriority priority)
        {
            action();
        }

        public void InvokeSynchronized(Action action, int timeout=60000)
        {
            action();
        }

        public void InvokeSynchronized(Action action, DispatcherPriority priority, int timeout=60000)
        {
            action();
        }

        public bool RunningInGuiThread()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared by all instances and guarded by locking the dictionary itself. Entries are added
        /// but never removed or disposed, so one mutex lives per distinct lockString.
        /// </summary>
        static Dictionary<string, Mutex> _lockDict = new Dictionary<string, Mutex>();

        public void InvokeLocked(Action action, string lockString, int timeout = 0, Action timedOut = null)
        {

            Mutex mut = null;
            lock (_lockDict)
            {
                if (_lockDict.ContainsKey(lockString))
                {
                    mut = _lockDict[lockString];
                }
                else
                {
                    // A named mutex, so callers in other processes that pass the same lockString
                    // wait on the same lock. It is created without initial ownership, so the
                    // WaitOne below does the acquiring.
                    mut = new Mutex(false, lockString);
                    _lockDict.Add(lockString, mut);
                }
            }
            // A timeout of 0 means wait indefinitely, not try once. Any other value is in
            // milliseconds, so 500 gives up after half a second.
            if (timeout == 0 ? mut.WaitOne() : mut.WaitOne(timeout))
            {

                // ReleaseMutex runs in finally so it still happens on the acquiring thread,
                // which a mutex requires, even when the action throws.
                try
                {
                    action();
                }

                finally
                {
                    mut.ReleaseMutex();
                }

            }
            else
            {
                // On timeout the action is skipped and only the optional callback runs.
                if (timedOut != null)
                    timedOut();
                Console.WriteLine("Fail");
            }
        }
    }
}
