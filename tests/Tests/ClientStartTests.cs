using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.ClientStartup.ViewModel;
using Client;
using Prism.Regions;
using Xunit;

namespace Tests
{
    public class ClientStartTests
    {
        [Fact]
        public void StartContainer_ServesTheStartUpScreenTheOperatorToolsStateAndTheShellRegion()
        {
            var container = ClientContainer.Create();

            // The operator tools (hierarchy picker) and the framework read one client state.
            var state = container.Resolve<IOperatorToolsApplicationState>();
            Assert.Same(state, container.Resolve<IApplicationState>());
            Assert.Equal(ApplicationType.Client, state.AppType);
            Assert.NotNull(container.Resolve<RSPClientStartupModule>());
            Assert.NotNull(container.Resolve<InstallationSelectionViewModel>());

            // The modules switch their main views into the shell's region.
            var regions = container.Resolve<IRegionManager>();
            var view = new object();
            regions.AddToRegion(ClientContainer.ShellRegion, view);
            Assert.Contains(view, regions.Regions[ClientContainer.ShellRegion].Views);
        }
    }
}
