// View models the office tools module registers with their views: plain view models, with only
// what their callers set.
using Microsoft.Practices.Unity;
using ViewModelBase = ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ManageTranslationsViewModel : ViewModelBase
    {
        public ManageTranslationsViewModel(IUnityContainer container) : base(container)
        {
        }
    }

    public class EditMultiValueChoiceViewModel : ViewModelBase
    {
        public EditMultiValueChoiceViewModel(IUnityContainer container) : base(container)
        {
        }
    }

    public class ConfigureCardsViewModel : ViewModelBase
    {
        public ConfigureCardsViewModel(IUnityContainer container) : base(container)
        {
        }
    }

    public class UsageIndexViewModel : ViewModelBase
    {
        public UsageIndexViewModel(IUnityContainer container) : base(container)
        {
        }
    }
}
