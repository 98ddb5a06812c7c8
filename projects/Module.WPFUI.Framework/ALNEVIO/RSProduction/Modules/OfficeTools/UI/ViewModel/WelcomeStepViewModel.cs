/*
 * A wizard step that shows an external page picked by license state and reports itself configured
 * once it has been woken. The constructor resolves an external-page view model with its page
 * address overridden and stores it through WebViewModel, which notifies only on change. WakingUp
 * sets a flag that IsConfigured returns, so the step stays unconfigured until it is first woken.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class WelcomeStepViewModel : WizardStepViewModelBase
    {
        private IViewModelBase webViewModel;
        private bool seen;

        public WelcomeStepViewModel(IUnityContainer container, IEnvironment environment)
            : base(container)
        {
            // Both licenses are tested before the Act license alone, so with both valid the first
            // address wins; any other state, including only the OEE license, gets the third.
            if (environment.LicenseHandler.HasValidRSOEELicense &&
                environment.LicenseHandler.HasValidRSActLicense)
            {
                this.WebViewModel = container.Resolve<IExternalPageViewModel>(
                   new ParameterOverride("externalPageURL", "https://welcome.example/oee-act"));
            }
            else if (environment.LicenseHandler.HasValidRSActLicense)
            {
                this.WebViewModel = container.Resolve<IExternalPageViewModel>(
                    new ParameterOverride("externalPageURL", "https://welcome.example/act"));
            }
            else
            {
                this.WebViewModel = container.Resolve<IExternalPageViewModel>(
                    new ParameterOverride("externalPageURL", "https://welcome.example/start"));
            }
        }

        public IViewModelBase WebViewModel
        {
            get
            {
                return this.webViewModel;
            }

            set
            {
                if (this.webViewModel != value)
                {
                    this.webViewModel = value;
                    this.NotifyPropertyChanged("WebViewModel");
                }
            }
        }

        protected override void WakingUp()
        {
            this.seen = true;

            base.WakingUp();
        }

        public override bool IsConfigured()
        {
            return this.seen;
        }
    }
}
