/*
 * Raised events wait in a blocking queue until a background thread hands each one to the handlers
 * bound to its exact runtime type, while a second background thread offers every registered
 * continuous task a run every 100 ms. Callers and both threads share the bindings, the tasks and
 * the per-task cancellation sources through concurrent dictionaries, and each handler list is
 * locked on itself. Nothing is dispatched until StartEventThreads runs; start and stop share one
 * cancellation source guarded by threadLock. Exceptions from handlers, tasks and statistic
 * reporting are logged and swallowed, so neither thread dies from them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Workflow;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// The client's event dispatcher (created by RSPFrameworkModule): raised events are queued and,
    /// once the threads run (StartEventThreads, when the data manager has loaded the model), handed
    /// by a worker thread to the handlers bound to the event's type; a second thread starts the
    /// registered continuous tasks (ContinuousTask, UpdateGUIContinuousTask), which keep their own
    /// interval. Queue length and worker threads go to the client statistic.
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        /// <summary>
        /// Pause between passes of the task thread; whether a task actually runs on a pass is left
        /// to the task and its own interval.
        /// </summary>
        private const int TaskTickMilliseconds = 100;
        private readonly IUnityContainer container;
        private readonly ILog log;
        private readonly IDispatcherHelper dispatcherHelper;
        /// <summary>
        /// Keyed by the event's exact runtime type (DispatchEvents looks up GetType()), so a
        /// handler bound to a base type or interface receives nothing.
        /// </summary>
        private readonly ConcurrentDictionary<Type, List<Action<object>>> bindings = new ConcurrentDictionary<Type, List<Action<object>>>();
        private readonly BlockingCollection<ISystemEvent> queue = new BlockingCollection<ISystemEvent>();
        /// <summary>
        /// Values are ContinuousTask or UpdateGUIContinuousTask instances stored as object, which
        /// is why SetEnabled and Execute test the type before use.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> tasks = new ConcurrentDictionary<Guid, object>();
        /// <summary>
        /// Only UpdateGUIContinuousTask registrations get an entry here, so Cancel finds nothing
        /// for a plain ContinuousTask.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> taskTokens = new ConcurrentDictionary<Guid, CancellationTokenSource>();
        private readonly object threadLock = new object();
        /// <summary>
        /// Null while the threads are stopped; a non-null value means a thread pair is running.
        /// </summary>
        private CancellationTokenSource stop;
        /// <summary>
        /// Changed with Interlocked because each worker thread increments it on entry and
        /// decrements it on exit independently.
        /// </summary>
        private int workerThreads;

        public EventDispatcher(IExecutor executor, IUnityContainer container, ILog log, IMessenger messenger, IDispatcherHelper dispatcherHelper)
        {
            this.container = container;
            this.log = log;
            this.dispatcherHelper = dispatcherHelper;
        }

        public void RaiseEvent(ISystemEvent systemEvent)
        {
            // Null events are dropped without being queued or reported.
            if (systemEvent == null)
                return;
            queue.Add(systemEvent);
            ReportStatistic(s => s.SetEventDispatcherQueue(queue.Count));
        }

        public void RegisterBinding(Type eventType, Action<object> handler)
        {
            // A handler registered twice stays in the list twice and is called twice per event.
            var handlers = bindings.GetOrAdd(eventType, t => new List<Action<object>>());
            lock (handlers)
                handlers.Add(handler);
        }

        public void UnRegisterBinding(Type eventType, Action<object> handler)
        {
            List<Action<object>> handlers;
            // List.Remove takes out only the first matching handler, so a handler registered twice
            // needs two calls.
            if (bindings.TryGetValue(eventType, out handlers))
                lock (handlers)
                    handlers.Remove(handler);
        }

        public Guid RegisterContinuousGuiTask(string name, Action<object> action, int interval)
        {
            var task = new ContinuousTask(name, action, null, interval);
            tasks[task.Id] = task;
            return task.Id;
        }

        public Guid RegisterContinuousGuiTask(string name, Func<object, IContinuousTaskResult> calculationAction, Action<IContinuousTaskResult> updateGUIAction, object parameter = null, int interval = 1000)
        {
            var task = new UpdateGUIContinuousTask(name, calculationAction, updateGUIAction, parameter, interval, dispatcherHelper);
            // The token is stored before the task, so a task-thread pass that sees the task also
            // finds its token.
            taskTokens[task.Id] = new CancellationTokenSource();
            tasks[task.Id] = task;
            return task.Id;
        }

        public void EnableContinuousGuiTask(Guid id, bool executeNow = false)
        {
            object task;
            if (!tasks.TryGetValue(id, out task))
                return;
            CancellationTokenSource token;
            if (taskTokens.TryGetValue(id, out token) && token.IsCancellationRequested)
            {
                // A cancelled run never clears its busy flag, so the task starts over with a new token.
                taskTokens[id] = new CancellationTokenSource();
                ((UpdateGUIContinuousTask)task).IsCalculating = false;
            }
            SetEnabled(task, true);
            // With executeNow the run is started on the caller's thread instead of waiting for the
            // next tick.
            if (executeNow)
                Execute(id, task);
        }

        public void DisableContinuousGuiTask(Guid id, bool cancelRunning)
        {
            object task;
            if (tasks.TryGetValue(id, out task))
                SetEnabled(task, false);
            if (cancelRunning)
                Cancel(id);
        }

        public void UnregisterContinuousGuiTask(Guid id, bool cancelRunning)
        {
            object task;
            // The task is disabled as well as removed because a snapshot already taken by the task
            // thread may still include it.
            if (tasks.TryRemove(id, out task))
                SetEnabled(task, false);
            if (cancelRunning)
                Cancel(id);
            CancellationTokenSource token;
            // The source is removed only after Cancel above, which needs it to reach a running
            // calculation.
            taskTokens.TryRemove(id, out token);
        }

        public void StartEventThreads()
        {
            lock (threadLock)
            {
                // A second start while threads run is ignored.
                if (stop != null)
                    return;
                stop = new CancellationTokenSource();
                // Each thread pair captures its own token, so after a stop and restart the old
                // threads still see their cancelled source.
                var token = stop.Token;
                StartThread("EventDispatcher events", () => DispatchEvents(token));
                StartThread("EventDispatcher tasks", () => RunTasks(token));
            }
        }

        /// <summary>
        /// Ends both worker threads; events raised meanwhile wait in the queue until they start again.
        /// </summary>
        public void StopEventThreads()
        {
            lock (threadLock)
            {
                // Cancelling ends GetConsumingEnumerable with OperationCanceledException in
                // DispatchEvents and makes WaitOne return true in RunTasks.
                stop?.Cancel();
                // Clearing the field lets the next StartEventThreads create a fresh source.
                stop = null;
            }
        }

        private void DispatchEvents(CancellationToken token)
        {
            try
            {
                // Blocks until an event arrives or the token is cancelled; an event taken out this
                // way is never put back.
                foreach (var systemEvent in queue.GetConsumingEnumerable(token))
                {
                    ReportStatistic(s => s.SetEventDispatcherQueue(queue.Count));
                    List<Action<object>> handlers;
                    if (!bindings.TryGetValue(systemEvent.GetType(), out handlers))
                        continue;
                    Action<object>[] current;
                    // The handlers are copied under the lock, so registering or unregistering,
                    // even from inside a handler, cannot break the loop below.
                    lock (handlers)
                        current = handlers.ToArray();
                    foreach (var handler in current)
                    {
                        // Each handler is isolated: one that throws is logged and the remaining
                        // handlers still receive the event.
                        try
                        {
                            handler(systemEvent);
                        }
                        catch (Exception ex)
                        {
                            log?.UnhandledException(ex, "EventDispatcher");
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void RunTasks(CancellationToken token)
        {
            // WaitOne returns false after the 100 ms timeout, running another pass, and true once
            // the token is cancelled, ending the loop.
            while (!token.WaitHandle.WaitOne(TaskTickMilliseconds))
            {
                // ToArray takes a snapshot, so tasks registered or removed during a pass take
                // effect on the next one.
                foreach (var pair in tasks.ToArray())
                    Execute(pair.Key, pair.Value);
            }
        }

        private void Execute(Guid id, object task)
        {
            try
            {
                var guiTask = task as UpdateGUIContinuousTask;
                CancellationTokenSource token;
                if (guiTask != null && taskTokens.TryGetValue(id, out token))
                    guiTask.BeginExecute(token.Token);
                else
                    (task as ContinuousTask)?.BeginExecute();
            }
            catch (Exception ex)
            {
                log?.UnhandledException(ex, "EventDispatcher");
            }
        }

        private void Cancel(Guid id)
        {
            CancellationTokenSource token;
            if (taskTokens.TryGetValue(id, out token))
                token.Cancel();
        }

        private static void SetEnabled(object task, bool enabled)
        {
            var guiTask = task as UpdateGUIContinuousTask;
            if (guiTask != null)
                guiTask.Enabled = enabled;
            else
                ((ContinuousTask)task).Enabled = enabled;
        }

        private void StartThread(string name, Action work)
        {
            var thread = new Thread(() =>
            {
                // The count is raised inside the new thread and lowered in finally, so it tracks
                // live threads even when work throws.
                ReportStatistic(s => s.SetEventDispatcherWorkerThreads(Interlocked.Increment(ref workerThreads)));
                try
                {
                    work();
                }
                finally
                {
                    ReportStatistic(s => s.SetEventDispatcherWorkerThreads(Interlocked.Decrement(ref workerThreads)));
                }
            });
            thread.Name = name;
            // Background threads do not keep the process alive at shutdown.
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReportStatistic(Action<IClientStatisticService> report)
        {
            try
            {
                // The statistic service is registered after the dispatcher, so it is looked up on use.
                if (container != null && container.IsRegistered<IClientStatisticService>())
                    report(container.Resolve<IClientStatisticService>());
            }
            catch (Exception ex)
            {
                log?.UnhandledException(ex, "EventDispatcher");
            }
        }
    }
}
