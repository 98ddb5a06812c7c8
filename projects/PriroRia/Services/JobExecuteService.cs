/*
 * Runs the agent's job loop. Start retries until the data service returns a connection ID, then
 * starts a background loop that sends alive messages at intervals and polls for jobs not yet
 * executed. Each newly seen job ID gets its own thread-pool task, recorded in _jobs so that a job
 * is never started twice while this service lives. A job's StatusID moves through 2, 4, 8 and 16
 * as it is initialized, run, cleaned up and completed, and each change is written back through the
 * data service. The agent instance's State is updated along the way.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

using ALNEVIO.RSProduction.Butler.Services;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils;
using PriroRia.Data;
using Newtonsoft.Json;

namespace PriroRia.Services
{
    public class JobExecuteService 
    {
        IButlerDataService _dataService;
        ILog _log;
        IComponentFactory _factory;
        IExecutor _executor;
        IButlerSettings _settings;
        bool _isAlive;
        RSButler _butlerInstance;

        /// <summary>
        /// Keyed by job ID; entries are only added, so this also serves as the set of IDs already
        /// started.
        /// </summary>
        ConcurrentDictionary<Guid, Task> _jobs = new ConcurrentDictionary<Guid, Task>();
        /// <summary>
        /// MinValue makes the first loop pass send an alive message at once.
        /// </summary>
        DateTime _lastAliveMessage  = DateTime.MinValue;

        public JobExecuteService(IButlerDataService dataService, IComponentFactory factory, IExecutor executor, ILog log, IButlerSettings settings, RSButler butlerInstance)
        {
            _dataService = dataService;            
            _factory = factory;
            _executor = executor;
            _settings = settings;
            _lastAliveMessage = DateTime.MinValue;
            _butlerInstance = butlerInstance;
            _log = log;

            
        }

        

        public void Start()
        {
            _isAlive = true;
            _butlerInstance.State = ButlerState.Starting;
            _dataService.Configure();
            // PrepareForWork contains no await, so it runs to completion here and blocks Start
            // until a connection succeeds; the loop never polls before the agent is connected.
            PrepareForWork();
            Task.Run(() => DoWork());
            _log.Information("Job loop started", "Start");
            _butlerInstance.State = ButlerState.Running;
        }

        public void Stop()
        {
            // Only clears the flag: DoWork exits after its current pass and delay, and jobs
            // already running are not cancelled.
            _isAlive = false;
            _log.Information("Job loop is stopped", "Stop");
        }

        void WaitBetweenConnections()
        {
            Task.Delay(_settings.TryConnectButlerDelay).Wait();
        }

        async void PrepareForWork()
        {
            Guid? butlerId = null;
            while (!butlerId.HasValue)
            {
                try
                {
                    _log.Information("Connecting to server", "PrepareForWork");
                    butlerId = _dataService.Connect();
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "PrepareForWork");
                }
                finally
                {
                    if (!butlerId.HasValue)
                    {
                        // In finally so both a null ID and a thrown exception wait
                        // TryConnectButlerDelay before the next attempt.
                        WaitBetweenConnections();
                    }
                }
            }
            _log.Information("Connected to server", "PrepareForWork");
        }

        void DoWork()
        {
            while (_isAlive)
            {
                try
                {
                    // Example: with TimeBetweenAliveMessages at 60000, polling runs every
                    // CheckForJobDelay, but the status update and the reset of State to Running
                    // happen about once a minute, which also clears an earlier Error state.
                    if ((DateTime.Now - _lastAliveMessage).TotalMilliseconds > _settings.TimeBetweenAliveMessages)
                    {
                        _log.Information("Alive and fetching job list", "DoWork");
                        _dataService.UpdateButlerStatus(null);

                        _lastAliveMessage = DateTime.Now;
                        _butlerInstance.State = ButlerState.Running;
                    }

                    var jobs = _dataService.GetNotExecutedJobs();

                    foreach (var job in jobs)
                    {
                        if (!_jobs.ContainsKey(job.ID))
                        {
                            _log.Information($"Job: {job.ID} found and downloaded", "DoWork");
                            // The task is stored, not awaited, so jobs run in parallel with the
                            // loop and with each other.
                            _jobs.TryAdd(job.ID, StartExecuteJob(job));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _butlerInstance.State = ButlerState.Error;
                    _log.UnhandledException(ex, "DoWork");
                }
                finally
                {
                    // In finally so a failing pass still waits and the loop does not spin.
                    Task.Delay(_settings.CheckForJobDelay).Wait();
                }
            }

        }
        

        Task StartExecuteJob(IJob job)
        {
            return Task.Run(() => ExecuteJob(job));
        }

        void ExecuteJob(IJob job)
        {
            try
            {
                // Each status is set before its stage starts, so a failure leaves StatusID at the
                // stage reached.
                SetJobStatus(2, job);
                var w = InitJob(job);
                _log.Information($"Job: {job.ID} initialized", "ExecuteJob");
                SetJobStatus(4, job);
                RunJob(w);
                _log.Information($"Job: {job.ID} executed", "ExecuteJob");
                SetJobStatus(8, job);

                
                CleanupJob(job);
                _log.Information($"Job: {job.ID} finshed", "ExecuteJob");
                Task.Delay(2000).Wait();
                SetJobStatus(16, job);
                _log.Information($"Job: {job.ID} completed", "ExecuteJob");
            }
            catch(Exception ex)
            {
                _log.Information($"Job: {job.ID} failed", "ExecuteJob");
                // The reached status plus one marks the failure: a job that throws while running
                // (4) is saved as 5, with the exception details attached.
                SetJobStatus(job.StatusID + 1, job, ex);
            }
        }

        void SetJobStatus(int v,IJob job,Exception ex = null)
        {
            job.StatusID = v;
            job.ExecutionDate = DateTime.UtcNow;
            if(ex != null)
            {
                // ErrorMessage is written only on failure; successful updates leave it unchanged.
                job.ErrorMessage = ex.GetExceptionInformation(30);
            }
            _dataService.UpdateJob(job);
        }

        void CleanupJob(IJob job)
        {
        }

        void RunJob(IComponent workflow)
        {
            // A fresh context for each run, built from the shared agent instance and settings.
            var context = new ButlerContext(_butlerInstance, _settings);
            var result = _executor.Execute(workflow, context);
            if (result.UnhandledException != null)
            {
                // Rethrowing lets ExecuteJob's catch record the failure status.
                throw result.UnhandledException;
            }
        }

        IComponent InitJob(IJob job)
        {
            var component = _factory.CreateComponent("", job.Description.WorkflowData);

            if (!string.IsNullOrEmpty(job.Parameters))
            {
                try
                {
                    // Parameters form a JSON object whose property names match component
                    // properties; {"Copies": 3} sets property Copies to "3", and names with no
                    // matching property are ignored.
                    dynamic p = JsonConvert.DeserializeObject(job.Parameters);

                    foreach (var item in p)
                    {
                        var prop = component.Properties.ByName((string)item.Name);

                        if (prop != null)
                        {
                            prop.Value = item.Value.ToString();
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Malformed parameters are logged and the component is still returned, keeping
                    // any properties set before the error.
                    _log.UnhandledException(ex, "InitJob");
                }
            }
            return component;
        }
    }
}
