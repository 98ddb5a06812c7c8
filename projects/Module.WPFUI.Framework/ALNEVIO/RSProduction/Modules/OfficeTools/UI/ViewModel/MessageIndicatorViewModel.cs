// The message indicator that the main view models show beside the menu.
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class MessageIndicatorViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
        public MessageIndicatorViewModel(IUnityContainer container) : base(container)
        {
        }
    }
}
