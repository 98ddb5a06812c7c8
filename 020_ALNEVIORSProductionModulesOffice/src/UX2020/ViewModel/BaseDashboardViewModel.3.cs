using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public abstract partial class BaseDashboardViewModel : ViewModelBase
    {
    }
}
