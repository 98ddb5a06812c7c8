/*
 * Empty wizard view model that only hands the Unity container to its ViewModelBase constructor.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class SimulatedViewModel : ViewModelBase
    {
        public SimulatedViewModel(IUnityContainer container) : base(container)
        {
        }
    }
}
