// Views the report module registers: code-only controls (no XAML) bound to their view models
// through the DataContext, and the view interfaces they and the XAML views are registered under.
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.Report
{
    public interface IReportEditorView : IView
    {
    }

    public interface IReportViewView : IView
    {
    }

    public interface IFilterView : IView
    {
    }

    public interface ITimeFilterView : IView
    {
    }

    public interface IGridReportView : IView
    {
    }

    public interface IDiagramView : IView
    {
    }

    public class FilterView : UserControl, IFilterView
    {
    }

    public class TimeFilterView : UserControl, ITimeFilterView
    {
    }

    public class GridReportView : UserControl, IGridReportView
    {
    }

    public class DiagramView : UserControl, IDiagramView
    {
    }
}
