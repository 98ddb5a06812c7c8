/*
 * Builds a wizard step that shows an external web page: the constructor asks the Unity container
 * for an IExternalPageViewModel, overriding its externalPageURL constructor argument with a fixed
 * address, and exposes the result through WebViewModel for view binding.
 */
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Wizard.IO
{
    public class HttpInformationViewModel : ViewModelBase
    {
        private IViewModelBase webViewModel;

        public HttpInformationViewModel(IUnityContainer container)
            :base(container)
        {
            this.WebViewModel = container.Resolve<UI.ViewModel.IExternalPageViewModel>(
                new ParameterOverride("externalPageURL", "https://link.example/3tsFTSq"));
        }
        public IViewModelBase WebViewModel
        {
            get
            {
                return this.webViewModel;
            }
            set
            {
                // Interface-typed values compare by reference here, so notification fires only
                // when a different instance is assigned, avoiding redundant binding refreshes.
                if (webViewModel != value)
                {
                    webViewModel = value;
                    this.NotifyPropertyChanged("WebViewModel");
                }
            }
        }
    }
}
