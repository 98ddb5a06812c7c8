using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.View
{
    /// <summary>
    /// The generic hierarchy picker's view, as the container resolves it.
    /// </summary>
    public interface IGenericHierarchyPickerView : IView
    {
    }

    /// <summary>
    /// The scrap categorize header's view, as the container resolves it.
    /// </summary>
    public interface IScrapCategorizeHeaderView : IView
    {
    }
}
