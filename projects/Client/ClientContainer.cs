using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Library.DataProxy.Helpers;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.OperatorTools;
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Prism.Modularity;
using Prism.Regions;

namespace Client
{
    /// <summary>
    /// The container that the client's start builds; apart from App, so that it is built without
    /// loading WPF's PresentationFramework.
    /// </summary>
    public static partial class ClientContainer
    {
        /// <summary>The region of the shell that the modules switch their main views into.</summary>
        public const string ShellRegion = "ShellRegion";

        /// <summary>
        /// The container with the services that the shell, the start-up screens and the modules
        /// resolve; the framework module registers its types into it (with the IO metric client and
        /// power calculator it leaves out once an application is there). The application that the
        /// framework asks to prompt, close or restart is registered after it, as the aggregation
        /// module does.
        /// </summary>
        public static IUnityContainer Create(IRSProductionApplication application)
        {
            var container = new UnityContainer();
            container.RegisterInstance<ILog>(new Log());
            container.RegisterInstance<IPythonHost>(new PythonHost(container, container.Resolve<ILog>()));
            container.RegisterInstance<IMessenger>(new Messenger());
            container.RegisterInstance<ITypeResolver>(new TypeResolver());
            container.RegisterInstance<ISerializeHelper>(new SerializeHelper());
            container.RegisterType<IRSProxyItem, RSProxyItem>();
            container.RegisterType<ALNEVIO.RSProduction.Framework.Data.IRSItemDataProxy, ALNEVIO.RSProduction.Framework.Data.RSItemDataProxy>();
            container.RegisterInstance<IDispatcherHelper>(new ALNEVIO.RSProduction.Framework.Infrastructure.DispatcherHelper());
            container.RegisterType<ILocalDataStore, LocalDataFileStore>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGuidedTourService, GuidedTourService>(new ContainerControlledLifetimeManager());

            var applicationState = new ApplicationState { AppType = ApplicationType.Client };
            container.RegisterInstance<IApplicationState>(applicationState);
            container.RegisterInstance<IOperatorToolsApplicationState>(applicationState);

            var regionManager = new RegionManager();
            regionManager.Regions.Add(new Region { Name = ShellRegion, RegionManager = regionManager });
            container.RegisterInstance<IRegionManager>(regionManager);

            new RSPClientStartupModule(container).Initialize();
            InitializeFramework(container);
            container.RegisterInstance(application);

            // The modules that are loaded by name (the office tools' operator views load the operator tools).
            container.RegisterInstance(new ModuleManager(new Dictionary<string, Func<IModule>>
            {
                { "RSPOperatorToolsModule", () => container.Resolve<RSPOperatorToolsModule>() },
            }));
            return container;
        }

        static partial void InitializeFramework(IUnityContainer container);
    }
}
