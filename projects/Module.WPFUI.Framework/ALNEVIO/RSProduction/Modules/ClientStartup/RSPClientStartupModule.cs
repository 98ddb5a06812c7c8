using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.DataProxy.Model;
using Library.DataRepositoryShared;
using Library.SLLocalStorage;
using Microsoft.Practices.Unity;
using Prism.Modularity;
using Prism.Regions;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.ClientStartup.View;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;

namespace ALNEVIO.RSProduction.Modules.ClientStartup
{
    /// <summary>
    ///     Start-up module of the client: it shows the start-up screens in the shell's region (the
    ///     installation, the terminal type, the log-in) and, once a user has logged in on the
    ///     installation's data store, boots the framework for that user.
    /// </summary>
    public class RSPClientStartupModule : IModule
    {
        readonly IUnityContainer _container;

        public RSPClientStartupModule(IUnityContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            _container.RegisterInstance(this);
        }

        /// <summary>
        /// Pairs the start-up screens' view models with their views (the views are WPF controls,
        /// so the client's start does this apart from building the container).
        /// </summary>
        public void RegisterViews()
        {
            _container.RegisterType<IInstallationSelectionView, InstallationSelectionView>();
            _container.RegisterType<ISelectTerminalTypeView, SelectTerminalTypeView>();
            _container.RegisterType<IAuthenticationView, AuthenticationView>();
            _container.RegisterType<IFrameworkLoadingView, FrameworkLoadingView>();
            var vml = new ViewModelLocator(_container);
            vml.Register<InstallationSelectionViewModel, IInstallationSelectionView>();
            vml.Register<SelectTerminalTypeViewModel, ISelectTerminalTypeView>();
            vml.Register<AuthenticationViewModel, IAuthenticationView>();
            vml.Register<FrameworkLoadingViewModel, IFrameworkLoadingView>();
        }

        /// <summary>Shows a view model of the given type alone in the shell's region, on the UI thread.</summary>
        public void Show<TViewModel>() where TViewModel : ViewModelBase
        {
            _container.Resolve<IDispatcherHelper>().InvokeSynchronized(() => Show(_container.Resolve<TViewModel>()));
        }

        /// <summary>Shows the view model's view (or the view model, without one) alone in the shell's region.</summary>
        public void Show(ViewModelBase viewModel)
        {
            viewModel.Wakeup();
            var regionManager = _container.Resolve<IRegionManager>();
            var region = regionManager.Regions["ShellRegion"];
            foreach (var view in new List<object>(region.Views)) region.Remove(view);
            regionManager.AddToRegion("ShellRegion", (object)viewModel.View ?? viewModel);
        }

        /// <summary>
        /// Sets the client type from the start-up module saved in the local store
        /// (RSPOperatorToolsModule, RSPBigScreenModule, otherwise office tools) and asks for the
        /// user's log-in.
        /// </summary>
        public void ShowAuthentication()
        {
            var module = _container.Resolve<ILocalDataStore>().StartupModule;
            RSClientInformation.SetClientType(module == "RSPOperatorToolsModule" ? RSEntityTypes.RSOperatorToolClient
                : module == "RSPBigScreenModule" ? RSEntityTypes.RSBigScreenClient
                : RSEntityTypes.RSOfficeToolsClient);
            Show<AuthenticationViewModel>();
        }

        /// <summary>
        /// Checks the user on the installation's data store (the sync client on the installation's
        /// hub, connected at the first log-in and kept for the next), as the aggregation module
        /// registers its store. A user id boots the framework for that user in the start-up
        /// module's system module, after the framework loading message (on which the client's
        /// start shows the loading screen); a refused log-in (empty or one of the ErrorCodes) is
        /// returned as it came.
        /// </summary>
        public Guid LogIn(string userName, string password)
        {
            var settings = _container.Resolve<ILocalDataStore>();
            if (!_container.IsRegistered<IDataStore>())
            {
                var log = _container.Resolve<ILog>();
                var store = new SyncClientWCF.WCFClient(_container, _container.Resolve<IMessenger>(), log);
                store.StartConnection(RSClientInformation.GetClientID(settings.StoredInstallationID), settings.StoredInstallationID, settings.MetaServerAddress,
                    new ProtoBufLocalStorage(log, _container, settings.GetCurrentDataDirectory(), settings.StartupModule, settings.StoredInstallationID), useTCP: settings.UseTCP);
                _container.RegisterInstance<IDataStore>(store);
            }

            var user = _container.Resolve<IDataStore>().AuthenticateUser(userName, password);
            if (Refusal(user) != null)
            {
                return user;
            }

            _container.Resolve<IEnvironment>().StartupModuleID = settings.StartupModule == "RSPOperatorToolsModule" ? RSEntityTypes.SystemModule_OperatorTools
                : settings.StartupModule == "RSPBigScreenModule" ? RSEntityTypes.SystemModule_BigScreen
                : RSEntityTypes.SystemModule_OfficeTools;
            // The client reads time series (the IO data analyzer) from its installation's server.
            if (!_container.IsRegistered<ITimeSeriesService>())
                _container.RegisterInstance<ITimeSeriesService>(new RemoteTimeDataSeriesService(_container, _container.Resolve<IMessenger>(), _container.Resolve<IDispatcherHelper>()));
            _container.Resolve<IMessenger>().Send(new FrameworkLoadingMessage { Loading = true, Message = "Framework loading" });
            _container.Resolve<IRSPFrameworkModule>().BootFramework(user);
            return user;
        }

        /// <summary>
        /// Why the log-in's answer is no user: the name of the ErrorCodes field it is, or
        /// LOGIN_UNAUTHORIZED for an empty one; null for a user.
        /// </summary>
        public static string Refusal(Guid user)
        {
            return user == Guid.Empty ? "LOGIN_UNAUTHORIZED"
                : typeof(ErrorCodes).GetFields().Where(x => user.Equals(x.GetValue(null))).Select(x => x.Name).FirstOrDefault();
        }
    }
}
