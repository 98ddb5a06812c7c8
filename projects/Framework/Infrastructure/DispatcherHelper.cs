using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Helpers for running work on the WPF UI thread. When there is no Application or Dispatcher,
    /// the action runs at once on the calling thread.
    /// </summary>
    public class DispatcherHelper : IDispatcherHelper
    {
        public void Invoke(Action action)
        {
	        if (Application.Current != null && Application.Current.Dispatcher != null)
	        {
		        if (Application.Current.Dispatcher.CheckAccess())
		        {
			        action.Invoke();
		        }
		        else
		        {
			        // Called from another thread, this queues the action and returns at once,
			        // without waiting for it to run.
			        Application.Current.Dispatcher.BeginInvoke(action);
		        }
	        }
	        else
	        {
		        action.Invoke();
	        }
        }

        /// <summary>
        /// This throws a NullReferenceException when no Application exists, unlike Invoke.
        /// </summary>
        public bool RunningInGuiThread()
        {
            return Application.Current.Dispatcher.CheckAccess();
        }

		public void Invoke(Action action, DispatcherPriority priority)
		{
			if (Application.Current != null && Application.Current.Dispatcher != null)
			{
				if (Application.Current.Dispatcher.CheckAccess())
				{
					Application.Current.Dispatcher.Invoke(action, priority);
				}
				else
				{
					Application.Current.Dispatcher.BeginInvoke(action, priority);
				}
			}
			else
			{
				action.Invoke();
			}
		}


		/// <summary>
		/// Will block the calling thread until action has been handled in the GUI thread, this
		/// is contrary to BeginInvoke which do not block the calling thread.
		/// </summary>
		public void InvokeSynchronized(Action action, int timeout = 60000)
	    {
	        ManualResetEvent guiThreadDone = new ManualResetEvent(false);
            Invoke(() =>
            {
                try
                {
                    action.Invoke();
                }
                finally
                {
                    guiThreadDone.Set();
                }
            });
            // The wait ends after the timeout even if the action has not run, and nothing tells
            // the caller which way it ended.
            guiThreadDone.WaitOne(timeout);
	    }

		/// <summary>
		/// Will block the calling thread until action has been handled in the GUI thread, this
		/// is contrary to BeginInvoke which do not block the calling thread.
		/// </summary>
		public void InvokeSynchronized(Action action, DispatcherPriority priority, int timeout = 60000)
        {
            ManualResetEvent guiThreadDone = new ManualResetEvent(false);
            Invoke(() =>
            {
                try
                {
                    action.Invoke();
                }
                finally
                {
                    guiThreadDone.Set();
                }
            }, priority);
            guiThreadDone.WaitOne(timeout);
        }

	    /// <summary>
	    /// Named mutexes are cached by name for the whole process and are never disposed. A name
	    /// maps to an OS-wide mutex, so it also coordinates with other processes.
	    /// </summary>
	    private static Dictionary<string, Mutex> _lockDict = new Dictionary<string, Mutex>(); 

	    /// <summary>
	    /// Runs the action on the calling thread while holding the named mutex for lockString.
	    /// </summary>
	    public void InvokeLocked(Action action, string lockString, int timeout = 0, Action timedOut = null)
	    {
		    Mutex mutex = null;
			lock(_lockDict) {
				if(_lockDict.ContainsKey(lockString)) {
					mutex = _lockDict[lockString];
				} else {
					mutex = new Mutex(false, lockString);
					_lockDict.Add(lockString, mutex);
				}
			}
		    // A timeout of 0 means wait with no time limit, not a try-once check.
		    bool captured = timeout == 0 ? mutex.WaitOne() : mutex.WaitOne(timeout);

		    if (captured) {
				// The mutex is still released when the action throws; the exception reaches the caller.
				try { action.Invoke(); }
				finally { mutex.ReleaseMutex(); }
		    } else {
			    if (timedOut != null) {
				    timedOut.Invoke();
			    }
			    Console.WriteLine("Fail"); 
		    } 
	    }

    }
}
