/*
 * The rework manager's view model constructor, which hands the container to its base.
 */
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OperatorTools.ViewModel
{
    public partial class ReworkManagerViewModel
    {
        public ReworkManagerViewModel(IUnityContainer container)
            : base(container)
        {
        }
    }
}
