using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Model;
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
    }
}
