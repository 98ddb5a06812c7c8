using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace Component.ServerClient
{
    /// <summary>
    /// The office tools module as the server client registers it: the framework's container and no
    /// views, as the server shows no windows (see WindowController); switching layouts and shutting
    /// down the user interface do nothing.
    /// </summary>
    public class OfficeToolsModule : IOfficeToolsModule
    {
        public OfficeToolsModule(IUnityContainer container)
        {
            Container = container;
        }

        public IUnityContainer Container { get; }

        public IViewModelBase MainViewModel
        {
            get { return null; }
        }

        public void SwitchToClassicUI()
        {
        }

        public void SwitchToModernUI()
        {
        }

        public void Shutdown()
        {
        }
    }
}
