// The workflow editor page that ViewModelService opens and the module registers.
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface IWorkflowEditorViewModel : IViewModelBase
    {
    }
}
