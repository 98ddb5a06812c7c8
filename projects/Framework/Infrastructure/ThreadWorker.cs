/*
 * Runs queued jobs one at a time on a background loop. AddJob enqueues under a lock. After Start,
 * JobLoop takes one job per pass and runs it on a Task or through IDispatcherHelper on the GUI
 * thread. It waits up to the job's timeout, then pauses for the yield time. Stop cancels the
 * token, sets _sleep to cut that pause short, and waits for the loop task to end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Plain settings holder; ThreadWorker dequeues and drops any job that is null or has no
    /// JobAction.
    /// </summary>
    public class Job 
    {
        //Identifies job e.g. for logging
        public string Name { get; set; }
        
        //Job action to execute
        public Action JobAction { get; set; }

        //Log entries will be written if true
        public bool LogExecution { get; set; }
        
        //Job.action will be executed on GUI thread if true otherwise on other task thread e.g. non GUI thread
        public bool EnsureGUIThread { get; set; }

        //Stop executing the job when exceed this value in milliseconds. Defaults to the value of ThreadWorker.cs, when 0
        public int TimeOut { get; set; }
    }

    public class ThreadWorker
    {
        private IDispatcherHelper _dispatcherHelper;
        private Task _jobThread;
        private Queue<Job> _workItems = new Queue<Job>();
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Never reset in this class: it serves as the pause between passes, and once Stop sets it,
        /// every later wait on it returns at once.
        /// </summary>
        private ManualResetEvent _sleep = new ManualResetEvent(false);
        private readonly Object _lock = new Object();
        private ILog _log;
        private int _defaultTimeOut;
        private int _defaultYieldTime;   

        public ThreadWorker(IDispatcherHelper dispatcher, ILog log, int defaultTimeOut = 5000, int defaultYieldTime = 50 )
        {
            _dispatcherHelper = dispatcher;
            _log = log;
            _defaultTimeOut = defaultTimeOut;
            _defaultYieldTime = defaultYieldTime;
        }

        public void Start()
        {
            var token = _tokenSource.Token;
            _jobThread = Task.Factory.StartNew(() =>  JobLoop(token), token);
        }

        public void Stop()
        {
            // Cancel first, then Set, so that a loop blocked in its yield wait wakes and sees the
            // cancellation on the same pass instead of waiting out the pause.
            _tokenSource.Cancel();
            _sleep.Set();

            //Wait until job thread is done
            while (!NotRunning(_jobThread))        
                _sleep.WaitOne(25);                    
        }

        private bool NotRunning(Task task)
        {
            return (task== null || task.IsCompleted || task.IsCanceled);
        }

        public void AddJob(Job job)
        {
            lock (_lock)
                _workItems.Enqueue(job);
        }

        private Job GetNextJobToExecute()
        {
            lock (_lock)
            {
                // Returns null on an empty queue; ExecuteJob treats that as nothing to do, so the
                // loop just pauses and polls again.
                if (_workItems.Count > 0)
                    return _workItems.Dequeue();
                else
                    return null;
            }                
        }

        /// <summary>
        /// Polls instead of blocking on new work: with the default 50 ms yield, an empty queue is
        /// checked about twenty times a second, and a new job waits roughly that pause plus the
        /// time spent on the job ahead of it.
        /// </summary>
        private void JobLoop(CancellationToken cancelToken)
        {
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    var job = GetNextJobToExecute();
                    ExecuteJob(job);

                    _sleep.WaitOne(_defaultYieldTime);

                    if(cancelToken.IsCancellationRequested)
                        return;                    
                }
                catch (Exception e)
                {
                    // Logging here keeps one failing pass from ending the loop; the next pass runs
                    // normally.
                    _log.UnhandledException(e, "JobLoop");
                }
            }        
        }

        private void LogStart(Job job)
        {
            if (job.LogExecution)
                _log.Information(string.Format("Starting executing job: {0}", string.IsNullOrEmpty(job.Name) ? "[NoName]" : job.Name), "LogStart");            
        }

        private void LogFinished(Job job)
        {
            if (job.LogExecution)
                _log.Information(string.Format("Finished executing job: {0}", string.IsNullOrEmpty(job.Name) ? "[NoName]" : job.Name), "LogFinished");
        }

        private void LogFailed(Job job, Exception ex)
        {
        }

        private void ExecuteJob(Job job)
        {
            if (job != null && job.JobAction != null)
            {
                LogStart(job);

                if (job.EnsureGUIThread)
                    ExecuteGUIJob(job);
                else
                    ExecuteNonGUIJob(job);
            }
                                    
        }

        //Job executed non GUI Thread (checked nice explanation in http://codereview.stackexchange.com/questions/98651/threadworker-class-to-do-jobs-in-the-main-thread-or-in-a-other-thread)
        private void ExecuteNonGUIJob(Job job)
        {            
            try 
            {
                var aTask = Task.Factory.StartNew(job.JobAction);

                int timeout = GetJobTimeOut(job);
                // Wait returns when the task ends or the timeout passes, whichever comes first.
                // After a timeout the task is left running and the loop moves on. If the task
                // faulted in time, Wait throws an AggregateException that reaches the catch below.
                aTask.Wait(timeout);
            }
            catch (Exception e)
            {
                LogFailed(job, e);                
            }            
            
        }

        //Job executed on GUI Thread
        public void ExecuteGUIJob(Job job)
        {
            // Set in finally so the wait below ends whether the action returns or throws; if the
            // action has not finished within the timeout, the method returns anyway.
            var finished = new ManualResetEvent(false);
            //executed job on GUI thread
            _dispatcherHelper.Invoke(() =>
            {
                try
                {
                    job.JobAction();
                }
                catch (Exception e)
                {
                    LogFailed(job, e);
                }
                finally
                {
                    finished.Set();                    
                }                
            });

            int timeout = GetJobTimeOut(job);
            finished.WaitOne(timeout);
        }

        private int GetJobTimeOut(Job job)
        {
            // Zero or negative means use the worker default: with the defaults, TimeOut 0 gives
            // 5000 ms and TimeOut 200 gives 200 ms.
            if (job.TimeOut <= 0)
                return _defaultTimeOut;
            else
                return job.TimeOut;
        }
    }   
}
