/*
 * Builds a wizard page whose content is an embedded external web page view model. The constructor
 * asks the Unity container for an IExternalPageViewModel, overriding its "externalPageURL"
 * constructor argument with a fixed address. It then stores the result in WebViewModel so that
 * views bound to this page can show it.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class BlackBoxInformationViewModel : ViewModelBase
    {
        private IViewModelBase webViewModel = null;

        public BlackBoxInformationViewModel(IUnityContainer container) : base(container)
        {

            var vm = container.Resolve<IExternalPageViewModel>(new ParameterOverride("externalPageURL", "https://link.example/blackbox-info"));
            WebViewModel = vm;
        }

        public IViewModelBase WebViewModel
        {
            get
            {
                return webViewModel;
            }
            set
            {
                // The equality check means that assigning the same instance again raises no change
                // notification.
                if(webViewModel != value)
                {
                    webViewModel = value;
                    NotifyPropertyChanged("WebViewModel");
                }
            }
        }
    }
}
