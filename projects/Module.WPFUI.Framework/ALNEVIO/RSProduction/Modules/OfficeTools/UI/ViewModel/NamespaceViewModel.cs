using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Node of the workflow editor's component catalogue: a namespace folder (with children) or a
    /// component entry whose ComponentType and ComponentData say how to create it.
    /// </summary>
    public class NamespaceViewModel
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public string ComponentType { get; set; }

        public string ComponentData { get; set; }

        /// <summary>An image path or an image source.</summary>
        public object Icon { get; set; }

        public string XamlView { get; set; }

        public ObservableCollection<NamespaceViewModel> Children { get; } = new ObservableCollection<NamespaceViewModel>();
    }

    /// <summary>The workflow editor the page service opens for a workflow page.</summary>
    public interface IWorkflowEditorViewModel : IViewModelBase
    {
    }
}
