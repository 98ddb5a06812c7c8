// The entity model editor page that ViewModelService opens and the module registers.
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    public interface IEntityModelViewModel : IViewModelBase
    {
    }
}
