/*
 * Builds a second wizard step hosting an external page, resolved from the Unity container as an
 * IExternalPageViewModel whose externalPageURL argument is overridden with its own fixed address;
 * the view binds to WebViewModel.
 */
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class ManualInformationViewModel : ViewModelBase
    {
        private IViewModelBase webViewModel;

        public ManualInformationViewModel(IUnityContainer container)
            :base(container)
        {
            this.WebViewModel = container.Resolve<UI.ViewModel.IExternalPageViewModel>(
                new ParameterOverride("externalPageURL", "https://link.example/3Em3XHM"));
        }

        public IViewModelBase WebViewModel
        {
            get
            {
                return this.webViewModel;
            }
            set
            {
                // Comparison is by reference, so reassigning the same instance skips
                // NotifyPropertyChanged and leaves bindings untouched.
                if (webViewModel != value)
                {
                    webViewModel = value;
                    this.NotifyPropertyChanged("WebViewModel");
                }
            }
        }
    }
}
