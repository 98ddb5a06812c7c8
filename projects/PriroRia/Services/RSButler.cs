/*
 * Hosts the agent: the constructor sets process-wide network options, and Initialize must run
 * before Start or Stop, which do nothing otherwise. Initialize stamps the version, imports a
 * one-time exported settings file, normalizes the job server URL, fills the Unity container with
 * default services where none are registered, and creates the JobExecuteService. Start and Stop
 * hand the job service off to thread-pool tasks and control the watchdog, whose active flag is
 * persisted in the settings. State changes, including those made by the job service, are logged
 * and raised through OnStateChange.
 */
using ALNEVIO.RSProduction.Butler;
using ALNEVIO.RSProduction.Butler.Services;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Utils;
using PriroRia.Data;
using DispatcherHelper = ALNEVIO.RSProduction.Framework.DispatcherHelper;

namespace PriroRia.Services
{
    public class RSButler
    {
        private ButlerState _currentState;

        private IUnityContainer _container;

        private ILog _log;

        private JobExecuteService _jobExecutorService;

        private WatchdogService _watchdog;

        private bool _initialized = false;
        private string _settingsPath;

        public ButlerState State
        {
            get { return _currentState; }
            // Setting the current value again neither logs nor raises OnStateChange.
            internal set { if (value != _currentState)
                { _log.Information($"State changed: {value.ToString()}", "State");
                    _currentState = value;
                    OnStateChange?.Invoke(); } }
        }

        public delegate void StatusChangeEvent();
        public event StatusChangeEvent OnStateChange;

        static string GetReportedVersion()
        {
            return GetReportedVersion(() => Assembly.GetEntryAssembly(), () => Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// The entry assembly's version is preferred; when there is no entry assembly or its
        /// version is blank, the executing assembly's version is used.
        /// </summary>
        static string GetReportedVersion(Func<Assembly> getEntryAssembly, Func<Assembly> getExecutingAssembly)
        {
            var version = getEntryAssembly()?.GetName()?.Version?.ToString();

            if (!string.IsNullOrWhiteSpace(version))
            {
                return version;
            }
            return getExecutingAssembly().GetName().Version.ToString();
        }

        public RSButler(IUnityContainer container, ILog log, IButlerSettings settings)
		{            
            _container = container;
            _log = log;
            _log.ShowInformation = true;
            _watchdog = new WatchdogService(log);                       
           
            Settings = settings;

            // Applies to every later ServicePointManager connection in the process, not just this
            // agent's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            if (Settings.ForwardProxyCredentials)
            {
                // Only when ForwardProxyCredentials is set does the default proxy receive the
                // process user's network credentials.
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
        }


        public IButlerSettings Settings { get; }


        public void Initialize(bool disableImportSettings = false)
        {
            _log.Information("Initializing", "Initialize");
            Settings.Version = GetReportedVersion();

            Settings.Save();
            if (!disableImportSettings)
            {
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExportedButlerSettings.xml");
                // Only Installation, JobServerUrl and TerminalType are taken from the file, which
                // is then deleted so the import happens once.
                if (File.Exists(file))
                {
                    _log.Information("Importing settings", "Initialize");
                    var s  = ButlerSettings.Load(file);
                    Settings.Installation = s.Installation;
                    Settings.JobServerUrl = s.JobServerUrl;
                    Settings.TerminalType = s.TerminalType;
                    Settings.Save();
                    File.Delete(file);
                }
            }
            
            Settings.JobServerUrl = EnsureTrailingSlash(Settings.JobServerUrl);
            Settings.Save();

            // Registrations are added only when missing, so implementations a caller registered
            // earlier take precedence.
            if (!_container.IsRegistered<IDispatcherHelper>())
            {
                _container.RegisterInstance<IDispatcherHelper>(new DispatcherHelper());
            }

            if (!_container.IsRegistered<IPythonHost>())
            {
                _container.RegisterInstance<IPythonHost>(new PythonHost());
            }

            if (!_container.IsRegistered<ITypeResolver>())
            {
                _container.RegisterInstance<ITypeResolver>(new TypeResolver());
            }

            if (!_container.IsRegistered<IComponentFactory>())
            {
                _container.RegisterInstance<IComponentFactory>(new ComponentFactory(_container));
            }

            if (!_container.IsRegistered<IExecutor>())
            {
                // Must come after the registrations above because it resolves them; ILog has to be
                // registered by the caller beforehand.
                _container.RegisterInstance<IExecutor>(new Executor(_container, _container.Resolve<IPythonHost>(), _container.Resolve<IComponentFactory>(), _container.Resolve<ILog>(), _container.Resolve<IDispatcherHelper>()));
            }          
            // datacontext
            _container.RegisterInstance<IButlerSettings>(Settings);
            _container.RegisterInstance<IButlerDataService>(new ButlerDataService(Settings));
            _jobExecutorService = new JobExecuteService(_container.Resolve<IButlerDataService>(), _container.Resolve<IComponentFactory>(), _container.Resolve<IExecutor>(), _container.Resolve<ILog>(), Settings, this);
           
            _container.RegisterInstance(_jobExecutorService);

            try
            {
                ALNEVIO.RSProduction.Framework.UI.ViewModel.NLogInfluxDBTarget.Log = _log;
                ALNEVIO.RSProduction.Framework.UI.ViewModel.NLogInfluxDBTarget.InstallationID = Settings.Installation;
                ALNEVIO.RSProduction.Framework.UI.ViewModel.NLogInfluxDBTarget.Module = "Butler";

                // Falls back to "NOT_SET" when the settings have no InstanceID.
                ALNEVIO.RSProduction.Framework.UI.ViewModel.NLogInfluxDBTarget.TerminalID = Settings.InstanceID?.ToString() ?? "NOT_SET";
            }
            catch (Exception)
            {
                // A failure here is only logged so that initialization can still complete.
                _log?.Error("Couldn't set influxdb logging metadata", nameof(RSButler));
            }

            _initialized = true;
            State = ButlerState.Initialized;
        }
        
        string EnsureTrailingSlash(string url)
        {
            if(!url.EndsWith("/"))
            {
                return url + "/";
            }
            return url;
        }

        public void Start()
        {
            if (_initialized)
            {
                // Run on a task because JobExecuteService.Start blocks until the server connection
                // succeeds; "Started" is logged before that happens.
                Task.Run(() =>
                {
                    _jobExecutorService.Start();
                });

                _log.Information("Started", "Start");
                if (Settings.WatchdogIsActive)
                {
                    StartWatchdog();
                }
            }

        }

        public void Stop()
        {
            if (_initialized)
            {
                Task.Run(() =>
                {
                    _jobExecutorService.Stop(); 
                });
                _log.Information("Stopped", "Stop");
                _watchdog.Stop();
                // State returns to Initialized at once, while the job loop finishes its current
                // pass in the background.
                State = ButlerState.Initialized;
            }
        }

        public void StartWatchdog()
        {
            _log.Information("Starting watchdog", "StartWatchdog");

            if (!Settings.WatchdogIsActive)
            {
                _log.Information("Watchdog is activated", "StartWatchdog");
                // Persisting the flag makes the watchdog start again on the next Start.
                Settings.WatchdogIsActive = true;
                Settings.Save();
            }

            _watchdog.Start();
            _log.Information("Watchdog is active", "StartWatchdog");
        }

        public void StopWatchdog()
        {
            if (Settings.WatchdogIsActive)
            {
                _log.Information("Stopping watchdog", "StopWatchdog");
                Settings.WatchdogIsActive = false;
                Settings.Save();
                _log.Information("Watchdog is inactive", "StopWatchdog");
            }
            // The watchdog is stopped even when the setting was already inactive.
            _watchdog.Stop();
        }
    }
}
