/*
 * Runs one WPF Dispatcher on a dedicated STA thread shared by every instance: the first
 * constructor starts the thread and every constructor blocks until the thread has captured its
 * dispatcher. The Invoke methods then marshal actions onto that dispatcher, either queued or
 * waited for, while InvokeLocked serializes actions on named system mutexes.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Component.ServerClient
{
    public class ReportDispatcherHelper : IDispatcherHelper
    {
        private static Dispatcher _disp;

        private static readonly ManualResetEventSlim _dispReady = new ManualResetEventSlim(false);

        private ILog _log;

        /// <summary>
        /// Later instances skip thread creation and return at once, because the event stays set
        /// once signalled.
        /// </summary>
        public ReportDispatcherHelper(ILog iLog)
        {
            _log = iLog;
            if (_first)
            {
                _first = false;
                Thread thread = new Thread(ThreadStart)
                {
                    Name = "STA-UI-Thread"
                };

                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            _dispReady.Wait();
        }

        /// <summary>
        /// When an exception escapes Dispatcher.Run it is logged through the first instance's log,
        /// and after 100 ms the pump restarts on the same thread, so _disp stays usable.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void ThreadStart()
        {
            // Set before the loop and signalled, so constructors wait until _disp is available.
            _disp = Dispatcher.CurrentDispatcher;
            _dispReady.Set();

            while (true)
            {
                Thread.Sleep(100);
                try
                {
                    System.Windows.Threading.Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    _log.Error("Error in ReportDispatcherHelper", ex, "ThreadStart");
                }
            }
        }

        /// <summary>
        /// Runs func on a new STA thread and exposes its outcome as a task, completed with null or
        /// faulted with the thrown exception.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private static Task StartSTATask(Action func)
        {
            var tcs = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try
                {
                    func();
                    tcs.SetResult(null);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Runs inline when already on the dispatcher thread, otherwise queues the action and
        /// returns at once, so its exceptions then do not reach the caller.
        /// </summary>
        public void Invoke(Action action)
        {
            if (_disp.CheckAccess())
            {
                action();
            }
            else
            {
                _disp.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Always queued, even when called from the dispatcher thread.
        /// </summary>
        public void Invoke(Action action, DispatcherPriority priority)
        {
            _disp.BeginInvoke(action, priority);
        }

        /// <summary>
        /// Blocks the caller; timeout is in milliseconds, so the default 60000 is one minute.
        /// </summary>
        public void InvokeSynchronized(Action action, int timeout = 60000)
        {
            _disp.Invoke(action, TimeSpan.FromMilliseconds(timeout));
        }

        public void InvokeSynchronized(Action action, DispatcherPriority priority, int timeout = 60000)
        {
            _disp.Invoke(action, TimeSpan.FromMilliseconds(timeout), priority);
        }

        /// <summary>
        /// Checks Application.Current's dispatcher rather than _disp, and gives false when no
        /// Application exists.
        /// </summary>
        public bool RunningInGuiThread()
        {
            return System.Windows.Application.Current?.Dispatcher.CheckAccess() == true;
        }

        /// <summary>
        /// One mutex is created per lock string and kept for the process lifetime; being named, it
        /// also contends with other processes using the same string.
        /// </summary>
        private static Dictionary<string, Mutex> _lockDict = new Dictionary<string, Mutex>();
        public void InvokeLocked(Action action, string lockString, int timeout = 0, Action timedOut = null)
        {
            Mutex mut = null;
            lock (_lockDict)
            {
                if (_lockDict.ContainsKey(lockString))
                    mut = _lockDict[lockString];
                else
                {
                    mut = new Mutex(false, lockString);
                    _lockDict.Add(lockString, mut);
                }
            }

            // A timeout of 0 waits forever rather than not at all; 5000 waits up to five seconds.
            bool runEvent = timeout == 0 ? mut.WaitOne() : mut.WaitOne(timeout);
            if (runEvent)
            {
                try
                {
                    action();
                }
                finally
                {
                    // Released even when the action throws; the exception reaches the caller.
                    mut.ReleaseMutex();
                }
            }
            else
            {
                // On timeout the action is skipped; the callback runs first, then "Fail" is
                // written to the console.
                if (timedOut != null)
                {
                    timedOut();
                }
                Console.WriteLine("Fail");
            }
        }

        private static bool _first = true;
    }
}
