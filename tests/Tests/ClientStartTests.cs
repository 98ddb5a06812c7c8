using System;
using System.Collections.Generic;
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
        /// The log-in on a terminal started as operator tools, against the installation's data
        /// store (here one that answers as the hub does): a wrong password shows the hub's error
        /// code and boots nothing; the right one boots the framework for the user in the operator
        /// tools' system module, and the framework loads the store's model until it is initialised.
        /// </summary>
        [Fact]
        public void LogIn_RefusesAWrongPasswordAndBootsTheFrameworkForTheUser()
        {
            var previous = Environment.Current;
            var container = ClientContainer.Create(new Mock<IRSProductionApplication>().Object);
            try
            {
                // The client's dispatcher needs WPF's Application: here the work runs at once.
                container.RegisterInstance<IDispatcherHelper>(new ALNEVIO.RSProduction.Framework.DispatcherHelper());
                var settings = new Mock<ILocalDataStore>();
                settings.SetupAllProperties();
                settings.Object.StartupModule = "RSPOperatorToolsModule";
                container.RegisterInstance(settings.Object);
                var user = Guid.NewGuid();
                var store = new Mock<IDataStore>();
                store.Setup(x => x.AuthenticateUser("operator", It.IsAny<string>())).Returns(ErrorCodes.LOGIN_UNAUTHORIZED);
                store.Setup(x => x.AuthenticateUser("operator", "secret")).Returns(user);
                store.SetupGet(x => x.CurrentSettings).Returns(new SyncronizationSettings());
                store.Setup(x => x.GetCurrentDefinitions()).Returns(new List<RSMetaEntity>());
                store.Setup(x => x.GetCurrentModel(RSEntityTypes.SystemModule_OperatorTools)).Callback(() =>
                {
                    store.Raise(x => x.PreInitLoadCompleteEvent += null, store.Object, new PreInitLoadCompleteEventArgs());
                    store.Raise(x => x.PostInitLoadCompleteEvent += null, store.Object, new PostInitLoadCompleteEventArgs());
                });
                container.RegisterInstance(store.Object);
                var login = container.Resolve<AuthenticationViewModel>();
                login.UserName = "operator";

                login.Password = "wrong";
                login.LogIn();
                Assert.Equal("LOGIN_UNAUTHORIZED", login.ErrorMessage);
                Assert.False(container.IsRegistered<ISecurityService>());

                login.Password = "secret";
                login.LogIn();
                Assert.Null(login.ErrorMessage);
                var environment = container.Resolve<IEnvironment>();
                Assert.Equal(user, environment.CurrentUserID);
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
                typeof(Environment).GetProperty("Current").SetValue(null, previous);
            }
        }
    }
}
