using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;
using DataRepositoryShared;
using Library.DataRepositoryShared;
using Moq;
using Xunit;

namespace Tests
{
    public class UiFrameworkTests
    {
        private static IUnityContainer Container()
        {
            var dispatcher = new Mock<IDispatcherHelper>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback<Action>(a => a());
            var container = new UnityContainer();
            container.RegisterInstance(dispatcher.Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            return container;
        }

        [Fact]
        public void InstallationSelection_SelectIsEnabledOnlyWithASelectionAndCancelClearsIt()
        {
            var vm = new InstallationSelectionViewModel(Container());
            var item = new InstallationSelectionViewModel.InstallationItem { Id = Guid.NewGuid(), Name = "Plant", InstallationId = 1 };
            vm.Installations.Add(item);
            Assert.False(vm.CanSelect);
            Assert.False(vm.SelectCommand.CanExecute(null));

            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            vm.SelectedInstallation = item;
            Assert.True(vm.CanSelect);
            Assert.True(vm.SelectCommand.CanExecute(null));
            Assert.Equal(new[] { "SelectedInstallation", "CanSelect" }, changed);

            vm.CancelCommand.Execute(null);
            Assert.Null(vm.SelectedInstallation);
            Assert.False(vm.SelectCommand.CanExecute(null));
        }

        [Fact]
        public void SelectTerminalType_SavesTheChosenTypeWithTheOptionsAndStartsAsThatClientType()
        {
            // The window title is set through the dispatcher while the view model is built (no
            // window here), so the dispatcher runs actions only after construction.
            var run = false;
            var dispatcher = new Mock<IDispatcherHelper>();
            dispatcher.Setup(d => d.Invoke(It.IsAny<Action>())).Callback<Action>(a => { if (run) a(); });
            var container = new UnityContainer();
            container.RegisterInstance(dispatcher.Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            var store = new Mock<ILocalDataStore>();
            store.SetupAllProperties();
            store.Object.StartIOModule = true;
            store.Object.IsConfigured = true;
            container.RegisterInstance(store.Object);
            new RSPClientStartupModule(container).Initialize();

            var vm = new SelectTerminalTypeViewModel(store.Object, container, new Mock<IGuidedTourService>().Object);
            run = true;
            Assert.True(vm.StartIOModule);
            Assert.True(vm.IsConfigured);
            Assert.False(vm.StartInFullscreen);

            vm.StartInFullscreen = true;
            vm.IsConfigured = false;
            vm.SetTerminalType.Execute("RSPOperatorToolsModule");
            Assert.Equal("RSPOperatorToolsModule", store.Object.StartupModule);
            Assert.True(store.Object.StartInFullScreen);
            Assert.True(store.Object.StartIOModule);
            Assert.False(store.Object.IsConfigured);
            Assert.Equal(RSEntityTypes.RSOperatorToolClient, RSClientInformation.GetClientType());

            vm.SetTerminalType.Execute("RSPBigScreenModule");
            Assert.Equal(RSEntityTypes.RSBigScreenClient, RSClientInformation.GetClientType());

            vm.ClearSettings.Execute(null);
            Assert.False(vm.StartInFullscreen || vm.StartIOModule);
            store.Verify(s => s.ClearStorage(), Times.Once());
        }
    }
}
