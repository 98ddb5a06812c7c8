using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    /// <summary>
    /// Base of the operator tools' header view models (shown above a picker, see
    /// GenericHierarchyPickerViewModel.HeaderViewModel); built from the container alone.
    /// </summary>
    public abstract class BaseHeaderViewModel : ViewModelBase
    {
        protected BaseHeaderViewModel(IUnityContainer container)
            : base(container)
        {
        }
    }
}
