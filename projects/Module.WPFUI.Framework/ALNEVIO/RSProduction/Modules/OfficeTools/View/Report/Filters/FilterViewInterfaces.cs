// The view interfaces the report filters' views implement and the report module registers them
// under: markers with no members, like the interfaces beside the other filter views.
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public interface IEnergyFilterView : IView { }
    public interface IEventFilterView : IView { }
    public interface IExternalSourceView : IView { }
    public interface IFirstOrDefaultFilterView : IView { }
    public interface IFlattenOutDimensionsFilterView : IView { }
    public interface IGridFilterView : IView { }
    public interface IGroupByDimensionFilterView : IView { }
    public interface IImageFilterView : IView { }
    public interface IIntervalFilterView : IView { }
    public interface IIntervalMergerFilterView : IView { }
    public interface IIntervalTimeDataSourceFilterView : IView { }
    public interface IIntervalTimeFilterView : IView { }
    public interface IMatrixFilterView : IView { }
    public interface IMergeFilterView : IView { }
    public interface IMetricSelectionFilterView : IView { }
    public interface IOEEDataFilterView : IView { }
}
