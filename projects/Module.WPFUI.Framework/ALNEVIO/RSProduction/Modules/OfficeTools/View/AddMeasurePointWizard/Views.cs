// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.AddMeasurePointWizard
{
    public interface IAddMeasurePointView : IView
    {
    }

    public interface IArticlesStepView : IView
    {
    }

    public interface IHeaderFieldsStepView : IView
    {
    }

    public interface IOtherSettingsStepView : IView
    {
    }

    public class AddMeasurePointView : UserControl, IAddMeasurePointView
    {
    }

    public class ArticlesStepView : UserControl, IArticlesStepView
    {
    }
}
