/*
 * Runs actions for callers. Each Invoke and InvokeSynchronized variant calls the action directly
 * on the current thread and ignores priority and timeout. InvokeLocked serializes work through
 * named system mutexes kept in a static per-name cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Framework
{
    public class DispatcherHelper : IDispatcherHelper
    {
        /// <summary>
        /// Static, so all instances in the process share one Mutex object per lock name and keep it
        /// for the life of the process; locking the dictionary itself guards creation.
        /// </summary>
        private static Dictionary<string, Mutex> lockDict = new Dictionary<string, Mutex>();

        public void Invoke(Action action)
        {
            action();
        }

        public void Invoke(Action action, DispatcherPriority priority)
        {
            action();
        }

        public void InvokeSynchronized(Action action, int timeout = 60000)
        {
            action();
        }

        public void InvokeSynchronized(Action action, DispatcherPriority priority, int timeout = 60000)
        {
            action();
        }

        /// <summary>
        /// Consults the WPF application's dispatcher; it is the only member here that looks at
        /// which thread is running.
        /// </summary>
        public bool RunningInGuiThread()
        {
            return Application.Current.Dispatcher.CheckAccess();
        }

        /// <summary>
        /// Serializes work across processes through a named system mutex per lock string. A timeout
        /// of 0 waits without limit. The mutex is released in finally, so it is released even when
        /// the action throws, and the exception reaches the caller.
        /// </summary>
        public void InvokeLocked(Action action, string lockString, int timeout = 0, Action timedOut = null)
        {
            Mutex mutex = null;

            lock (lockDict)
            {
                if (lockDict.ContainsKey(lockString))
                {
                    mutex = lockDict[lockString];
                }
                else
                {
                    mutex = new Mutex(false, lockString);
                    lockDict.Add(lockString, mutex);
                }
            }

            // Acquire and release happen on the same thread, which a Mutex requires.
            if (timeout == 0 ? mutex.WaitOne() : mutex.WaitOne(timeout))
            {
                try
                {
                    action();
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
                return;
            }
            else if (timedOut != null)
            {
                timedOut();
            }
            // Reached only when the wait times out, after timedOut runs if one was given; a
            // successful run returns before this line.
            System.Console.WriteLine("Fail");
        }
    }
}
