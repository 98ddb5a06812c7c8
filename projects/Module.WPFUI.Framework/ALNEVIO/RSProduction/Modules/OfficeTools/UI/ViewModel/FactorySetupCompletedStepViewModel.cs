/*
 * When the wizard step goes to sleep, it marks the current installation's first-time setup as
 * completed and starts the Tempo guided tour, then lets the base class finish its own sleep
 * handling.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class FactorySetupCompletedStepViewModel : WizardStepViewModelBase
    {
        private readonly IEnvironment environment;
        private readonly IGuidedTourService guidedTours;

        public FactorySetupCompletedStepViewModel(IUnityContainer container, IEnvironment environment,
            IGuidedTourService guidedTours) : base(container)
        {
            this.environment = environment;
            this.guidedTours = guidedTours;
        }

        protected override void GoingToSleep()
        {
            // With no installation, neither the flag nor the tour is set, but the base sleep
            // handling still runs.
            if (environment.Installation != null)
            {
                environment.Installation.FirstTimeSetupCompleted = true;
                guidedTours.Start(GuidedTour.Tempo, false);
            }

            base.GoingToSleep();
        }
    }
}
