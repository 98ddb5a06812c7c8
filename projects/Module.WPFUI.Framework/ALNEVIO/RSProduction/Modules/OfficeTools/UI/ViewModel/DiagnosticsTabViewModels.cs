/*
 * Five tab view models, each with only a constructor that passes the Unity container to
 * ViewModelBase. Anything a tab's view binds to comes from that base class, since none of these
 * classes adds a member.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using Microsoft.Practices.Unity;

    // The tabs of the diagnostics screen that DiagnosticsViewModel resolves for their views.

    public class ExportDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Each tab takes only the container, so Unity can build it without any further
        /// registrations.
        /// </summary>
        public ExportDataViewModel(IUnityContainer container) : base(container) { }
    }

    public class StatisticsViewModel : ViewModelBase
    {
        public StatisticsViewModel(IUnityContainer container) : base(container) { }
    }

    public class ClientSettingsViewModel : ViewModelBase
    {
        public ClientSettingsViewModel(IUnityContainer container) : base(container) { }
    }

    public class ExecutionTimingsViewModel : ViewModelBase
    {
        public ExecutionTimingsViewModel(IUnityContainer container) : base(container) { }
    }

    public class XamlLoadErrorsViewModel : ViewModelBase
    {
        public XamlLoadErrorsViewModel(IUnityContainer container) : base(container) { }
    }
}
