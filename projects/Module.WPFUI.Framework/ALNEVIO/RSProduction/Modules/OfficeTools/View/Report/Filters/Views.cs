// The view interfaces the report module registers these filter views under (markers with no
// members, like the interfaces beside the other filter views; the views are XAML in this folder).
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Every interface here derives from IView and adds no members, so an implementing control
    /// needs only IView's members, which the XAML views supply through an explicit DataContext
    /// forwarding to their own.
    /// </summary>
    public interface IAndonReasonFilterView : IView { }
    public interface IPagerFilterView : IView { }
    public interface IPayloadPropertyToPayloadViewFilterView : IView { }
    public interface IProductionOverviewFilterView : IView { }
    /// <summary>
    /// Implemented by PythonScriptFilterView; the code-behind views beside this file each implement
    /// the interface carrying their own name in the same way.
    /// </summary>
    public interface IPythonScriptFilterView : IView { }
    public interface IReportCollectionCanvasView : IView { }
    public interface IReportCollectionFilterView : IView { }
    public interface IReportCollectionTreeView : IView { }
    public interface IReportListFilterView : IView { }
    public interface IReportPrintMenuView : IView { }
    public interface IReportSaveMenuView : IView { }
    public interface IReportTemplateFilterView : IView { }
    /// <summary>
    /// The rework and scrap reason views behind these two interfaces also pass clicked stations on
    /// to their view models.
    /// </summary>
    public interface IReworkReasonFilterView : IView { }
    public interface IScrapReasonFilterView : IView { }
    public interface IScrappedUnitsFilterView : IView { }
    public interface IScreenView : IView { }
    public interface ISelectReportDataItemView : IView { }
    public interface ISinglePropertyFilterView : IView { }
    public interface ISortByDimensionFilterView : IView { }
    public interface IStopDataFilterView : IView { }
    /// <summary>
    /// Its view turns the grid's selected rows into the view model's SelectedItems.
    /// </summary>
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
}

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.ProductionOverview
{
    /// <summary>
    /// Declared in the ProductionOverview namespace, so it is a separate interface from
    /// IProductionOverviewFilterView above.
    /// </summary>
    public interface IProductionOverview : IView { }
}
