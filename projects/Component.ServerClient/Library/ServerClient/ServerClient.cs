/*
 * Hosts the framework inside a server process as a pluggable component. InitializeComponent must
 * run first: it reads the user, module and server time zone settings by the Ids that
 * GetDefaultComponentSettings emits, takes the system's Unity container and registers core
 * services into it. Initialize then registers the data store and application state, boots the
 * framework as the configured user, and waits for the FrameworkInitialized message to add the
 * report module and WPF styles. For integration server clients a server version change restarts
 * the process, through the launcher when interactive or by stopping and starting its Windows
 * service.
 */
using Component.ServerClient;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Controls;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Library.Data;
using Library.Data.Interfaces;
using Library.DataProxy.Helpers;
using Library.DataProxy.Model;
using Library.DataRepositoryShared;
using Library.Reports;
using Library.ServerClient.Data;
using WindowController = Component.ServerClient.WindowController;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using IComponent = Library.Data.IComponent;
using Environment = System.Environment;

namespace Library.ServerClient
{
    public class ServerClient : IComponent, IServerClient
    {
        private IUnityContainer _container;
        public IUnityContainer Container
        {
            get
            {
                return _container;
            }
            set
            {
                _container = value;
            }
        }

        /// <summary>
        /// Defaults used until InitializeComponent overwrites both from settings; CurrentUser is
        /// the account BootFramework starts the framework with.
        /// </summary>
        private Guid CurrentUser = global::DataRepositoryShared.RSInstances.RSSystemServicesUser;
        public Guid CurrentModule = global::DataRepositoryShared.RSEntityTypes.SystemModule_OfficeTools;

        public ServerClient()
        {
        }

        /// <summary>
        /// Takes the ProcessorId of the first processor WMI returns and converts it to a Guid; when
        /// WMI returns no processor rows the string "Server" is converted instead.
        /// </summary>
        private Guid GetUniqueMachineID()
        {
            var query = new ManagementObjectSearcher("root\\CIMV2",
    "SELECT * FROM Win32_Processor");
            string str = "Server";
            foreach (var queryObj in query.Get())
            {
                str = queryObj["ProcessorId"].ToString();
                break;
            }
            return DataTypeConverter.ConvertStringToGuid(str, this);
        }
        
        /// <summary>
        /// Needs an ILog already registered in the container, which it resolves twice. Instances
        /// registered here are shared for the container's lifetime, while the two RegisterType
        /// mappings give a new object on each resolve. Constructing ReportDispatcherHelper blocks
        /// until its STA dispatcher thread is running.
        /// </summary>
        private void RegisterContainerTypes()
        {
            _container.RegisterInstance<IPythonHost>(new PythonHost(_container, _container.Resolve<ILog>()));
            _container.RegisterInstance<IMessenger>(new Messenger());
            _container.RegisterInstance<ITypeResolver>(new TypeResolver());
            _container.RegisterInstance<ISerializeHelper>(new SerializeHelper());
            _container.RegisterInstance<IDispatcherHelper>(new ReportDispatcherHelper(_container.Resolve<ILog>()));
            _container.RegisterType<IRSProxyItem, RSProxyItem>();
            _container.RegisterType<IRSItemDataProxy, RSItemDataProxy>();
            _container.RegisterInstance<ILocalDataStore>(new LocalDataStore(_container));
            _container.RegisterInstance<IOfficeToolsModule>(new OfficeToolsModule(_container));
        }
        public Guid ComponentId
        {
            get { return new Guid("66ded596-fcee-4762-9258-09769d567a99"); }
        }

        public string ComponentCaption
        {
            get { return "ServerClient"; }
        }

        public string ComponentDescription
        {
            get { return "ServerClient"; }
        }

        /// <summary>
        /// Each setting's Id is the key InitializeComponent looks up, so the two methods must stay
        /// in step; an empty ServerTimeZone leaves the server time zone unchanged.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            var list = new List<ComponentSetting>();
            list.Add(new ComponentSetting()
            {
                ComponentID = this.ComponentId,
                Id = new Guid("de280d6d-b919-46eb-942e-ca483c78a8f3"),
                SettingName = "UserGUID",
                Value = RSInstances.RSSystemServicesUser.ToString()
            });
            list.Add(new ComponentSetting()
            {
                ComponentID = this.ComponentId,
                Id = new Guid("47789318-d09c-412c-9ae1-b1fb93c0686a"),
                SettingName = "ModuleGUID",
                Value = RSEntityTypes.SystemModule_OfficeTools.ToString()
            });
            list.Add(new ComponentSetting()
            {
                ComponentID = this.ComponentId,
                Id = new Guid("2007b3f3-515a-4132-b43d-32965e35ed43"),
                SettingName = "ServerTimeZone",
                Value = ""
            });
            return list;
        }

        /// <summary>
        /// A missing setting falls back to the same default that GetDefaultComponentSettings
        /// writes, but a present non-GUID user or module value makes Guid.Parse throw, and an
        /// unknown time zone id makes FindSystemTimeZoneById throw. The container is taken before
        /// RegisterContainerTypes because that method writes into it.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            CurrentUser = Guid.Parse(settings.Where(x => x.Id == new Guid("de280d6d-b919-46eb-942e-ca483c78a8f3")).Select(x => x.Value).FirstOrDefault() ?? RSInstances.RSSystemServicesUser.ToString());
            CurrentModule = Guid.Parse(settings.Where(x => x.Id == new Guid("47789318-d09c-412c-9ae1-b1fb93c0686a")).Select(x => x.Value).FirstOrDefault() ?? RSEntityTypes.SystemModule_OfficeTools.ToString());

            string timeZoneId = settings.Where(x => x.Id == new Guid("2007b3f3-515a-4132-b43d-32965e35ed43")).Select(x => x.Value).FirstOrDefault() ?? "";

            if (timeZoneId != "")
            {
                RSDateTime.ServerTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            }

            _container = system.Container;

            RegisterContainerTypes();
        }

        /// <summary>
        /// The copy has the default user and module and no container, so it needs its own
        /// InitializeComponent before use.
        /// </summary>
        public IComponent Clone()
        {
            return new ServerClient();
        }

        public void Initialize(global::DataRepositoryShared.Syncronization.IDataStore store)
        {
            // Resolves the IMessenger from RegisterContainerTypes and subscribes before
            // BootFramework, so the handler is already in place while the framework boots.
            _container.Resolve<IMessenger>().Register<FrameworkInitialized>(this, FrameworkInitialized);

            _container.RegisterInstance(store);

            _container.RegisterInstance<IApplicationState>(new ApplicationState { AppType = ApplicationType.RSIntegrationServer });

            RSPFrameworkModule RSPFMM = new RSPFrameworkModule(_container);
            RSPFMM.Initialize();

            // Runs after RSPFrameworkModule.Initialize and before boot, so the remote service is
            // available when the framework starts.
            RegisterRemoteTimeDataSeries();

            IEnvironment environment = _container.Resolve<IEnvironment>();
            // Environment is marked as server with the configured startup module before
            // BootFramework reads it.
            environment.StartupModuleID = CurrentModule;
            environment.IsServer = true;

            global::DataRepositoryShared.Syncronization.IDataStore dataStore = _container.Resolve<global::DataRepositoryShared.Syncronization.IDataStore>();

            // Integration server clients restart on a server version change; every other client
            // type starts StopVerificationService instead.
            if (Library.DataRepositoryShared.RSClientInformation.GetClientType() == RSEntityTypes.RSIntegrationServerClient)
                dataStore.ServerVersionChangedEvent += DataStore_ServerVersionChangedEvent;
            else
                StopVerificationService.Initialize(
                    _container.Resolve<IEnvironment>(),
                    _container.Resolve<IDataModel>(),
                    _container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.Event.IEventDispatcher>(),
                    _container.Resolve<ILog>());
            RSPFMM.BootFramework(CurrentUser);
        }

        /// <summary>
        /// RestartServer ends in either process exit or an exception, so this handler does not
        /// return normally.
        /// </summary>
        private void DataStore_ServerVersionChangedEvent(object sender, global::DataRepositoryShared.Syncronization.ServerVersionChangedEventArgs e)
        {
            // restart the server
            RestartServer();
        }

        private void RegisterRemoteTimeDataSeries()
        {
            // Skipped when an ITimeSeriesService is already registered, so an earlier registration
            // wins; other client types get none from here.
            if (Library.DataRepositoryShared.RSClientInformation.GetClientType() == RSEntityTypes.RSIntegrationServerClient && !_container.IsRegistered<ITimeSeriesService>())
            {
                RemoteTimeDataSeriesService remoteService = new RemoteTimeDataSeriesService(_container, _container.Resolve<IMessenger>(), _container.Resolve<IDispatcherHelper>());
                _container.RegisterInstance(typeof(ITimeSeriesService), remoteService);
            }
        }

        private void FrameworkInitialized(FrameworkInitialized obj)
        {
            try
            {
                // The report module gets a child container, so its IDispatcherHelper and
                // IWindowController mappings stay local and the parent only receives the module
                // and its IReportModel. In the child, IDispatcherHelper is a type mapping, so each
                // resolve builds a ReportDispatcherHelper that shares the one static dispatcher
                // thread.
                var reportInit = new ReportModule(_container.CreateChildContainer());
                reportInit.Initialize();
                reportInit.Container.RegisterType<IDispatcherHelper, ReportDispatcherHelper>();
                reportInit.Container.RegisterType<IWindowController, WindowController>();
                _container.RegisterInstance<IReportModule>(reportInit);
                _container.RegisterInstance(reportInit.Container.Resolve<IReportModel>());
                // because of a bug in telerik
                if (System.Windows.Application.Current == null)
                    new System.Windows.Application();

                // The styles are merged into Application.Current, which is why an Application is
                // created just above when none exists. If the resource entry is not an
                // UnmanagedMemoryStream, stream is null and XamlReader.Load throws into the catch.
                var resourceSet = new ResourceSet(typeof(RSGrid).Assembly.GetManifestResourceStream("Library.GUIControls.g.resources"));
                Stream stream = resourceSet.GetObject("Templates/GUIControlsStyles.xaml", true) as UnmanagedMemoryStream;

                ResourceDictionary resDict1 = XamlReader.Load(stream) as ResourceDictionary;
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(resDict1);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so boot continues with the report module or
                // styles possibly missing.
                _container.Resolve<ILog>()?.UnhandledException(ex, "Server client framework initialized");
            }
        }

        public static ReportModule ReportModule { get; set; }


        /// <summary>
        /// Lets GetDataModel force one garbage collection on its first successful call only.
        /// </summary>
        bool firstRun = true;
        /// <summary>
        /// Returns null until a container exists, IEnvironment is registered and the framework
        /// reports itself initialized, so callers must handle null.
        /// </summary>
        public object GetDataModel()
        {
            if (_container != null && _container.IsRegistered<IEnvironment>())
            {
                IEnvironment environment = _container.Resolve<IEnvironment>();
                if (environment != null && environment.FrameworkInitialized)
                {
                    if (firstRun)
                        GC.Collect();
                    firstRun = false;

                    return _container.Resolve<IDataModel>();
                }
            }
            return null;
        }

        /// <summary>
        /// Performance counter instances for same-named processes are named name, name#1, name#2
        /// and so on, so each index is tried and its ID Process counter compared with pid. With
        /// three svc processes where the third matches, the result is svc#2. With no match the last
        /// name tried is returned, and null only when no process of that name is found.
        /// </summary>
        private string FindIndexedProcessName(int pid)
        {
            var processName = System.Diagnostics.Process.GetProcessById(pid).ProcessName;
            var processesByName = System.Diagnostics.Process.GetProcessesByName(processName);
            string processIndexdName = null;

            int srvindex = 0;

            foreach (var process in processesByName)
            {

                processIndexdName = "";
                if (srvindex == 0)
                    processIndexdName = processName;
                else
                    processIndexdName = processName + "#" + srvindex.ToString();
                var processId = new System.Diagnostics.PerformanceCounter("Process", "ID Process", processIndexdName);
                if (processId.NextValue() == pid)
                {
                    return processIndexdName;
                }

                srvindex++;
            }
            return processIndexdName;
        }

        /// <summary>
        /// The Creating Process ID counter gives the parent's pid; GetProcessById throws if that
        /// process has already exited.
        /// </summary>
        private System.Diagnostics.Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            var parentId = new System.Diagnostics.PerformanceCounter("Process", "Creating Process ID", indexedProcessName);
            return System.Diagnostics.Process.GetProcessById((int)parentId.NextValue());
        }

        private System.Diagnostics.Process GetParentProcess(System.Diagnostics.Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }

        /// <summary>
        /// If several services share the process the last one's name wins; with none it returns an
        /// empty string.
        /// </summary>
        private string GetProcessServiceName(int processId)
        {
            var query = new ManagementObjectSearcher("SELECT * FROM Win32_Service where ProcessId = " + processId);
            string serviceName = "";
            foreach (var service in query.Get())
            {
                serviceName = service["Name"].ToString();
            }
            return serviceName;
        }

        private void RestartServer()
        {
            // Interactive runs start the launcher from the current directory and end this process.
            if (Environment.UserInteractive)
            {
                System.Diagnostics.Process.Start(Environment.CurrentDirectory + @"\RSServerLauncher.exe");
                Environment.Exit(0);
                throw new Exception("Could not restart installation");
            }
            else
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
                int pId = p.Id;
                string service = GetProcessServiceName(pId);
                // sometimes naming for multiple processes of the same name is weard.
                // if service is empty, it probably is due to the name not matching 
                // GetProcessServiceName function, so try parent process
                if (string.IsNullOrEmpty(service))
                {
                    var pp = GetParentProcess(p);
                    pId = pp.Id;
                    service = GetProcessServiceName(pId);
                }
                // A fresh GUID file name keeps each restart script separate; the script stops and
                // starts the service by name, then deletes itself.
                string batFile = System.Guid.NewGuid().ToString() + ".bat";
                string path = System.IO.Path.Combine(Environment.GetEnvironmentVariable("temp"),
                batFile);
                string contents = "net stop \"" + service + "\"\n";
                contents += "net start \"" + service + "\"\n";
                contents += "(goto) 2>nul & del \"%~f0\"";
                
                System.IO.File.WriteAllText(path, contents);
                System.Diagnostics.Process.Start(path);
                // If this process is still running after 120000 ms (two minutes), the exception
                // below is thrown.
                System.Threading.Thread.Sleep(120000);
                throw new Exception("Could not restart installation");
            }
        }
    }
}
