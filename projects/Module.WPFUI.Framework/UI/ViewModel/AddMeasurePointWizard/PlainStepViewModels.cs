// Wizard steps the office tools module registers with their views: plain steps with no settings
// of their own, all behaviour from the base class (as TempoStepViewModel).
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace Module.WPFUI.Framework.UI.ViewModel.AddMeasurePointWizard
{
    public class MenuButtonsStepViewModel : WizardStepViewModelBase
    {
        public MenuButtonsStepViewModel(IUnityContainer container) : base(container)
        {
        }
    }

    public class GenericInfoStepViewModel : WizardStepViewModelBase
    {
        public GenericInfoStepViewModel(IUnityContainer container) : base(container)
        {
        }
    }

    public class CreateCopyStepViewModel : WizardStepViewModelBase
    {
        public CreateCopyStepViewModel(IUnityContainer container) : base(container)
        {
        }
    }
}
