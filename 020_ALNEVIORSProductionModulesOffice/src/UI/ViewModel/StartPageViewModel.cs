using Microsoft.Practices.Unity;
using ViewModelBase = ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// The first tab of the tabbed window; the manager that opens it hands itself in.
    /// </summary>
    public class StartPageViewModel : ViewModelBase
    {
        public StartPageViewModel(IUnityContainer container) : base(container)
        {
        }

        public TabbedWindowManager TabbedWindowManager { get; set; }
    }
}
