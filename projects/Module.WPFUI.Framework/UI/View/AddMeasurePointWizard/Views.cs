// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace Module.WPFUI.Framework.UI.View.AddMeasurePointWizard
{
    public interface ICreateCopyStepView : IView
    {
    }

    public interface IGenericInfoStepView : IView
    {
    }

    public interface IMenuButtonsStepView : IView
    {
    }

    public interface ISchemesStepView : IView
    {
    }

    public class CreateCopyStepView : UserControl, ICreateCopyStepView
    {
    }

    public class GenericInfoStepView : UserControl, IGenericInfoStepView
    {
    }

    public class MenuButtonsStepView : UserControl, IMenuButtonsStepView
    {
    }

    public class SchemesStepView : UserControl, ISchemesStepView
    {
    }
}
