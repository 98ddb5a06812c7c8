// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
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

    public class BlackBoxInformationView : UserControl, IBlackBoxInformationView
    {
    }

    public class BlackBoxView : UserControl, IBlackBoxView
    {
    }

    public class HTTPInformationView : UserControl, IHTTPInformationView
    {
    }

    public class HTTPView : UserControl, IHTTPView
    {
    }

    public class ManualInformationView : UserControl, IManualInformationView
    {
    }

    public class ManualView : UserControl, IManualView
    {
    }

    public class OPCInformationView : UserControl, IOPCInformationView
    {
    }

    public class OPCView : UserControl, IOPCView
    {
    }

    public class SimulatedInformationView : UserControl, ISimulatedInformationView
    {
    }

    public class SimulatedView : UserControl, ISimulatedView
    {
    }
}
