/*
 * A wizard step that adds nothing beyond passing the container to its base.
 */
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class TempoStepViewModel : Framework.UI.ViewModel.WizardStepViewModelBase
    {
        public TempoStepViewModel(IUnityContainer container) : base(container)
        {
        }
    }
}
