using System.Linq;
using System.Reflection;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Client;
using Module.WPFUI.Framework.Services;
using Moq;
using Prism.Regions;
using Xunit;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace Tests
{
    /// <summary>
    /// The office tools module on the client's container: the types it registers in Initialize
    /// (its first step, before it switches to a UI) and the first-time setup wizard it launches.
    /// </summary>
    public class OfficeToolsModuleTests
    {
        static RSPOfficeToolsModule CreateModule()
        {
            var previous = Environment.Current;
            var container = ClientContainer.Create(new Mock<IRSProductionApplication>().Object);
            typeof(Environment).GetProperty("Current").SetValue(null, previous);
            return new RSPOfficeToolsModule(container.Resolve<IRegionManager>(), container);
        }

        static void Call(RSPOfficeToolsModule module, string method)
        {
            typeof(RSPOfficeToolsModule).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, null);
        }

        [Fact]
        public void Initialize_RegistersViewsAndViewModelsInTheModulesContainer()
        {
            var module = CreateModule();
            Call(module, "RegisterModuleTypes");

            var root = module.Container.Parent;
            // Other modules reach the module and the laptime through the root container.
            Assert.Same(module, root.Resolve<IOfficeToolsModule>());
            Assert.True(root.IsRegistered<ILaptime>());

            Assert.True(module.Container.IsRegistered<IViewModelService>());
            Assert.True(module.Container.IsRegistered<IViewModelLocator>());
            Assert.True(module.Container.IsRegistered<IGridViewModel>());
            Assert.True(module.Container.IsRegistered<IOfficeToolsMainView>());
            Assert.True(module.Container.IsRegistered<OfficeToolsMainViewModel>());
            // Details screens are keyed by entity type; the XAML document opens in its own editor.
            Assert.True(module.Container.IsRegistered<IDetailsViewModel>());
            Assert.True(module.Container.IsRegistered<IDetailsViewModel>(DataRepositoryShared.RSEntityTypes.RSXamlDocument.ToString()));
            // The module's own types stay in its child container.
            Assert.False(root.IsRegistered<IGridViewModel>());
        }

        [Fact]
        public void Wizard_WithNoLicenceLoaded_LeavesOutTheLicenceGatedSteps()
        {
            var module = CreateModule();
            Call(module, "RegisterModuleTypes");
            var licences = module.Container.Resolve<IEnvironment>().LicenseHandler;
            Assert.False(licences.HasValidRSOEELicense);
            Assert.False(licences.HasValidRSActLicense);

            var windows = new Mock<IWindowService>();
            module.Container.RegisterInstance(windows.Object);

            Call(module, "LaunchWizard");

            // The wizard is shown in a popup through the window service.
            var wizard = Assert.IsType<WizardViewModel>(windows.Invocations.Single().Arguments[0]);
            Assert.Equal(new[] { "STEP_WELCOME", "STEP_FACTORY_INFO", "STEP_MEASURE_POINT", "STEP_SCHEDULE", "STEP_COMPLETED" },
                         wizard.Steps.Select(x => x.Name).ToArray());
            // Positions stay consecutive when the gated steps are left out.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, wizard.Steps.Select(x => x.Position).ToArray());
        }
    }
}
