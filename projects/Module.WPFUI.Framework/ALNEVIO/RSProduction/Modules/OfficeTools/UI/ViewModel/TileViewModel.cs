/*
 * A tile view model that keeps the Unity container it is built with and exposes a settable
 * RefreshServerCache command.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class TileViewModel : ViewModelBase
    {
        #region Privates
        IUnityContainer _container;
        #endregion

        public RelayCommand RefreshServerCache { get; set; }

        public TileViewModel(IUnityContainer container)
            : base(container)
        {
            this._container = container;
        }
    }
}
