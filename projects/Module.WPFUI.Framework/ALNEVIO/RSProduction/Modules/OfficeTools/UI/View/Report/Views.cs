// The view interfaces the report module registers its report views under (markers with no
// members; the views are XAML beside this file).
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
}
