using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OperatorTools.View;
using ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel;
using Module.WPFUI.Framework;
using Prism.Modularity;
using Client;
using Library.Data;
using Library.Data.Definition;
using Library.Data.Interfaces;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using Moq;
using Prism.Regions;
using Xunit;

namespace Tests
{
    public class ClientStartTests
    {
        [Fact]
        public void StartContainer_JoinsTheFrameworkAndServesTheStartUpScreenAndTheShellRegion()
        {
            var previous = Environment.Current;
            var container = ClientContainer.Create(new Mock<IRSProductionApplication>().Object);
            // The framework module's environment becomes the program's; other tests keep theirs.
            typeof(Environment).GetProperty("Current").SetValue(null, previous);

            // The operator tools (hierarchy picker) and the framework read one client state.
            var state = container.Resolve<IOperatorToolsApplicationState>();
            Assert.Same(state, container.Resolve<IEnvironment>().ApplicationState);
            Assert.Equal(ApplicationType.Client, state.AppType);
            // The application comes after the framework module, which leaves these out once it is there.
            Assert.True(container.IsRegistered<IPowerCalculator>());
            Assert.NotNull(container.Resolve<RSPClientStartupModule>());
            Assert.NotNull(container.Resolve<InstallationSelectionViewModel>());

            // The modules switch their main views into the shell's region.
            var regions = container.Resolve<IRegionManager>();
            var view = new object();
            regions.AddToRegion(ClientContainer.ShellRegion, view);
            Assert.Contains(view, regions.Regions[ClientContainer.ShellRegion].Views);
        }

        [Fact]
        public void OperatorToolsModule_IsLoadedByNameAndSwitchesTheShellRegion()
        {
            var previous = Environment.Current;
            var container = ClientContainer.Create(new Mock<IRSProductionApplication>().Object);
            typeof(Environment).GetProperty("Current").SetValue(null, previous);

            // The office tools' operator views load the module by name when it is not registered.
            Assert.False(container.IsRegistered<IOperatorToolsModule>());
            container.Resolve<ModuleManager>().LoadModule("RSPOperatorToolsModule");
            var module = container.Resolve<IOperatorToolsModule>();
            Assert.True(module.Container.IsRegistered<IOperatorToolsMainViewModel>());
            Assert.True(module.Container.IsRegistered<IGenericHierarchyPickerView>());
            Assert.True(module.Container.IsRegistered<GenericHierarchyPickerViewModel>());

            // The module's view replaces what the shell's region showed.
            var regions = container.Resolve<IRegionManager>();
            regions.AddToRegion(ClientContainer.ShellRegion, new object());
            var view = new Mock<IView>().Object;
            module.SwitchShellRegion(view);
            Assert.Equal(new object[] { view }, regions.Regions[ClientContainer.ShellRegion].Views);
        }

        /// <summary>
        /// The log-in on a terminal started as operator tools, against the installation's hub on
        /// 127.0.0.1 through the sync client that the log-in connects: a wrong password shows the
        /// hub's error code and boots nothing; the right one boots the framework for the user in
        /// the operator tools' system module, which the framework loads from the hub until it is
        /// initialised. (The modules started next hold WPF types, which Mono can't load.)
        /// </summary>
        [Fact]
        public void LogIn_RefusesAWrongPasswordAndBootsTheFrameworkForTheUser()
        {
            var previous = Environment.Current;
            var hub = ServerComponentsTests.StartHub(out var system, out var port);
            var user = new User { GUID = Guid.NewGuid(), AccountName = "operator" };
            var users = new Mock<IUserManager>();
            users.Setup(x => x.GetUsers()).Returns(new List<User> { user });
            users.Setup(x => x.AuthenticateUser(user, It.IsAny<string>())).Returns<User, string>((u, p) => p == "secret" ? u.GUID : ErrorCodes.LOGIN_UNAUTHORIZED);
            ((ISyncClient)hub).UserManager = users.Object;
            var manager = new Mock<IComponent>();
            manager.As<IDataManager>().Setup(x => x.GetDefinitions()).Returns(new List<BaseDefinition>());
            new Datarepository().InitializeDataRepository(system, new List<IComponent> { manager.Object, hub }, 1);
            // The server's framework model, which the hub hands out in load phases: empty here.
            var model = new Mock<ALNEVIO.RSProduction.Framework.Data.Model.IDataModel>();
            model.Setup(x => x.GetAllItems()).Returns(new List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>());
            model.Setup(x => x.GetItems(It.IsAny<Guid>(), true)).Returns(new List<ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem>());
            system.InitializeComponents(new List<IComponent> { new ServerComponentsTests.TestServerClient(model.Object) });
            var container = ClientContainer.Create(new Mock<IRSProductionApplication>().Object);
            try
            {
                // The client's dispatcher needs WPF's Application: here the work runs at once.
                container.RegisterInstance<IDispatcherHelper>(new ALNEVIO.RSProduction.Framework.DispatcherHelper());
                var settings = new Mock<ILocalDataStore>();
                settings.SetupAllProperties();
                settings.Setup(x => x.GetCurrentDataDirectory()).Returns(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
                settings.Object.StartupModule = "RSPOperatorToolsModule";
                settings.Object.MetaServerAddress = "127.0.0.1:" + port;
                settings.Object.StoredInstallationID = 1;
                container.RegisterInstance(settings.Object);
                var login = container.Resolve<AuthenticationViewModel>();
                login.UserName = "operator";

                login.Password = "wrong";
                login.LogIn();
                Assert.Equal("LOGIN_UNAUTHORIZED", login.ErrorMessage);
                Assert.True(container.Resolve<IDataStore>().ConnectionActive);
                Assert.False(container.IsRegistered<ISecurityService>());

                login.Password = "secret";
                login.LogIn();
                Assert.Null(login.ErrorMessage);
                var environment = container.Resolve<IEnvironment>();
                Assert.Equal(user.GUID, environment.CurrentUserID);
                Assert.Equal(RSEntityTypes.SystemModule_OperatorTools, environment.StartupModuleID);
                Assert.True(container.IsRegistered<ISecurityService>());
                Assert.Equal("operator", settings.Object.StoredUserName);
                for (int i = 0; i < 300 && !environment.FrameworkInitialized; i++)
                    Thread.Sleep(100);
                Assert.True(environment.FrameworkInitialized);
                Assert.Null(((FrameworkInitialized)environment.FrameworkInitializedMessage).Error);
            }
            finally
            {
                if (container.IsRegistered<IDataStore>())
                    container.Resolve<IDataStore>().Disconnect();
                hub.Disconnect();
                typeof(Environment).GetProperty("Current").SetValue(null, previous);
            }
        }
    }
}
