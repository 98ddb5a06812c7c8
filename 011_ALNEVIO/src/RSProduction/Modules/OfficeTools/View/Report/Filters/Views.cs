// Views the report module registers for which no part holds markup: code-only controls (no XAML)
// bound to their view models through the DataContext, and the view interfaces they are
// registered under (markers with no members, like the interfaces beside the other filter views).
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface IAndonReasonFilterView : IView { }
    public interface IPagerFilterView : IView { }
    public interface IPayloadPropertyToPayloadViewFilterView : IView { }
    public interface IProductionOverviewFilterView : IView { }
    public interface IPythonScriptFilterView : IView { }
    public interface IReportCollectionCanvasView : IView { }
    public interface IReportCollectionFilterView : IView { }
    public interface IReportCollectionTreeView : IView { }
    public interface IReportListFilterView : IView { }
    public interface IReportPrintMenuView : IView { }
    public interface IReportSaveMenuView : IView { }
    public interface IReportTemplateFilterView : IView { }
    public interface IReworkReasonFilterView : IView { }
    public interface IScrapReasonFilterView : IView { }
    public interface IScrappedUnitsFilterView : IView { }
    public interface IScreenView : IView { }
    public interface ISelectReportDataItemView : IView { }
    public interface ISinglePropertyFilterView : IView { }
    public interface ISortByDimensionFilterView : IView { }
    public interface IStopDataFilterView : IView { }
    public interface IStopReasonCommentListView : IView { }
    public interface IStopReasonFilterView : IView { }
    public interface IStreamOperationsView : IView { }
    public interface ITemplateFilterView : IView { }
    public interface ITextInputFilterView : IView { }
    public interface ITextItemView : IView { }
    public interface ITimeLineFilterView : IView { }
    public interface ITimerTriggerFilterView : IView { }
    public interface ITreeMapFilterView : IView { }
    public interface IWebPageFilterView : IView { }
    public interface IXamlFilterView : IView { }

    public class AndonReasonFilterView : UserControl, IAndonReasonFilterView { }
    public class PagerFilterView : UserControl, IPagerFilterView { }
    public class PayloadPropertyToPayloadViewFilterView : UserControl, IPayloadPropertyToPayloadViewFilterView { }
    public class ProductionOverviewFilterView : UserControl, IProductionOverviewFilterView { }
    public class PythonScriptFilterView : UserControl, IPythonScriptFilterView { }
    public class ReportCollectionCanvasView : UserControl, IReportCollectionCanvasView { }
    public class ReportCollectionFilterView : UserControl, IReportCollectionFilterView { }
    public class ReportCollectionTreeView : UserControl, IReportCollectionTreeView { }
    public class ReportListFilterView : UserControl, IReportListFilterView { }
    public class ReportPrintMenuView : UserControl, IReportPrintMenuView { }
    public class ReportSaveMenuView : UserControl, IReportSaveMenuView { }
    public class ReportTemplateFilterView : UserControl, IReportTemplateFilterView { }
    public class ReworkReasonFilterView : UserControl, IReworkReasonFilterView { }
    public class ScrapReasonFilterView : UserControl, IScrapReasonFilterView { }
    public class ScrappedUnitsFilterView : UserControl, IScrappedUnitsFilterView { }
    public class SelectReportDataItemView : UserControl, ISelectReportDataItemView { }
    public class SinglePropertyFilterView : UserControl, ISinglePropertyFilterView { }
    public class SortByDimensionFilterView : UserControl, ISortByDimensionFilterView { }
    public class StopDataFilterView : UserControl, IStopDataFilterView { }
    public class StopReasonCommentListView : UserControl, IStopReasonCommentListView { }
    public class StopReasonFilterView : UserControl, IStopReasonFilterView { }
    public class StreamOperationsView : UserControl, IStreamOperationsView { }
    public class TemplateFilterView : UserControl, ITemplateFilterView { }
    public class TextInputFilterView : UserControl, ITextInputFilterView { }
    public class TextItemView : UserControl, ITextItemView { }
    public class TimeLineFilterView : UserControl, ITimeLineFilterView { }
    public class TimerTriggerFilterView : UserControl, ITimerTriggerFilterView { }
    public class TreeMapFilterView : UserControl, ITreeMapFilterView { }
    public class WebPageFilterView : UserControl, IWebPageFilterView { }
    public class XamlFilterView : UserControl, IXamlFilterView { }
    public class ScreenView : UserControl, IScreenView { }
}

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.ProductionOverview
{
    public interface IProductionOverview : IView { }
}
