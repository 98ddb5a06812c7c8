using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Moq;
using Unity;
using Xunit;

namespace Tests
{
    public class ServerClientTests
    {
        /// <summary>
        /// The server initialises the server client with installation 1's settings, then hands it
        /// the installation's data store: the client boots the framework in the system's container
        /// as the integration server, for the system services user in the office tools module, and
        /// hands out no data model until the store has loaded it.
        /// (Past this point the framework's data manager sends its progress through the client's
        /// dispatcher, whose Dispatcher.BeginInvoke(Delegate, object[]) Mono's WindowsBase does not
        /// implement, so the model's load is not followed here.)
        /// </summary>
        [Fact]
        public void ServerClientBootsTheFrameworkOnTheInstallationsDataStore()
        {
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            var client = (Library.ServerClient.ServerClient)Assert.Single(system.InitializeComponents(new List<IComponent> { new Library.ServerClient.ServerClient() }));

            client.Initialize(new Mock<IDataStore>().Object);

            var environment = system.Container.Resolve<IEnvironment>();
            Assert.True(environment.IsServer);
            Assert.Equal(RSInstances.RSSystemServicesUser, environment.CurrentUserID);
            Assert.Equal(RSEntityTypes.SystemModule_OfficeTools, environment.StartupModuleID);
            Assert.Equal(ApplicationType.RSIntegrationServer, system.Container.Resolve<IApplicationState>().AppType);
            Assert.Null(client.GetDataModel());
        }
    }
}
