using System.Windows.Controls;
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

    /// <summary>
    /// The operator panel's view, which the office tools' operator views show.
    /// </summary>
    public interface IOperatorToolsMainView : IView
    {
    }

    public class GenericHierarchyPickerView : UserControl, IGenericHierarchyPickerView
    {
    }

    public class ScrapCategorizeHeaderView : UserControl, IScrapCategorizeHeaderView
    {
    }
}
