/*
 * Wizard view model with no state or behaviour of its own; it only passes the Unity container to
 * ViewModelBase.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class SimulatedInformationViewModel : ViewModelBase
    {
        public SimulatedInformationViewModel(IUnityContainer container) : base(container)
        {
        }
    }
}
