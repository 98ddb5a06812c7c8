// The view interfaces the office tools module registers the IO wizard's views under (the views
// are the XAML beside this file).
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Wizard.IO
{
    public interface IBlackBoxInformationView : IView
    {
    }

    public interface IBlackBoxView : IView
    {
    }

    public interface IHTTPInformationView : IView
    {
    }

    public interface IHTTPView : IView
    {
    }

    public interface IManualInformationView : IView
    {
    }

    public interface IManualView : IView
    {
    }

    public interface IOPCInformationView : IView
    {
    }

    public interface IOPCView : IView
    {
    }

    public interface ISimulatedInformationView : IView
    {
    }

    public interface ISimulatedView : IView
    {
    }
}
