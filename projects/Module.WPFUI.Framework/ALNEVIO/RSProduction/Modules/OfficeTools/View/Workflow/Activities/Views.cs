// Views the office tools module registers and opens: code-only controls (no XAML) bound to
// their view models through the DataContext, and the view interfaces they are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Workflow.Activities
{
    /// <summary>
    /// Each of the nine interfaces here derives from IView without adding members, and each is
    /// paired with the control of the same name below.
    /// </summary>
    public interface ICompositeComponentView : IView
    {
    }

    public interface IConditionalComponentView : IView
    {
    }

    public interface IEntityPickerComponentView : IView
    {
    }

    public interface IEventComponentView : IView
    {
    }

    public interface IExecuteOnTrueComponentView : IView
    {
    }

    public interface IExportedPropertyView : IView
    {
    }

    public interface IPrimitiveComponentView : IView
    {
    }

    public interface IPythonComponentView : IView
    {
    }

    public interface ITypeComponentView : IView
    {
    }

    /// <summary>
    /// Unlike the XAML views, these controls have no constructor and no explicit IView.DataContext:
    /// the public DataContext inherited from FrameworkElement is what implements IView's
    /// DataContext.
    /// </summary>
    public class CompositeComponentView : UserControl, ICompositeComponentView
    {
    }

    public class ConditionalComponentView : UserControl, IConditionalComponentView
    {
    }

    public class EntityPickerComponentView : UserControl, IEntityPickerComponentView
    {
    }

    public class EventComponentView : UserControl, IEventComponentView
    {
    }

    public class ExecuteOnTrueComponentView : UserControl, IExecuteOnTrueComponentView
    {
    }

    public class ExportedPropertyView : UserControl, IExportedPropertyView
    {
    }

    public class PrimitiveComponentView : UserControl, IPrimitiveComponentView
    {
    }

    /// <summary>
    /// Follows the same pattern as the other controls here, implementing only its own interface.
    /// </summary>
    public class PythonComponentView : UserControl, IPythonComponentView
    {
    }

    public class TypeComponentView : UserControl, ITypeComponentView
    {
    }
}
