/*
 * Declares the base contract every module shares: its main view model and its Unity container.
 */
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Framework
{
    public interface IRSModule
    {
        IViewModelBase MainViewModel { get; }
        IUnityContainer Container { get; }
    }
}
