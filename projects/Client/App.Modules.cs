using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.ClientStartup;
using ALNEVIO.RSProduction.Modules.OfficeTools;
using Microsoft.Practices.Unity;
using Prism.Modularity;

namespace Client
{
    public partial class App
    {
        partial void InitializeReports();

        /// <summary>
        /// The office tools module registers itself as IOfficeToolsModule and switches to its UI,
        /// whose main view model replaces the loading screen. The operator tools module registers
        /// itself as IOperatorToolsModule; its panel is the main view of a terminal started as one.
        /// </summary>
        partial void InitializeModules()
        {
            InitializeReports();
            ((IModule)Container.Resolve<RSPOfficeToolsModule>()).Initialize();
            Container.Resolve<ModuleManager>().LoadModule("RSPOperatorToolsModule");
            IRSModule module = Container.Resolve<ILocalDataStore>().StartupModule == "RSPOperatorToolsModule"
                ? Container.Resolve<IOperatorToolsModule>() : Container.Resolve<IOfficeToolsModule>();
            Container.Resolve<RSPClientStartupModule>().Show((ViewModelBase)module.MainViewModel);
        }
    }
}
