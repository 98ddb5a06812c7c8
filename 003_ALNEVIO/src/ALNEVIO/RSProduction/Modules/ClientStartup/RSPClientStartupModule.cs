using DataRepositoryShared;
using Library.DataRepositoryShared;
using Microsoft.Practices.Unity;
using Prism.Modularity;
using ALNEVIO.RSProduction.Framework.UI.Data;

namespace ALNEVIO.RSProduction.Modules.ClientStartup
{
    /// <summary>
    ///     Start-up module of the client: once the terminal type is chosen it moves the start-up on
    ///     to authentication, as the client type that the chosen start-up module stands for.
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
        /// Sets the client type from the start-up module saved in the local store
        /// (RSPOperatorToolsModule, RSPBigScreenModule, otherwise office tools).
        /// </summary>
        public void ShowAuthentication()
        {
            var module = _container.Resolve<ILocalDataStore>().StartupModule;
            RSClientInformation.SetClientType(module == "RSPOperatorToolsModule" ? RSEntityTypes.RSOperatorToolClient
                : module == "RSPBigScreenModule" ? RSEntityTypes.RSBigScreenClient
                : RSEntityTypes.RSOfficeToolsClient);
        }
    }
}
