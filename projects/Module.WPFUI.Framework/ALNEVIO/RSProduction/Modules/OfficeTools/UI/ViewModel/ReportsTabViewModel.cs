/*
 * Keeps the local data store and Unity container it is constructed with, passing the container on
 * to its base class. It defines no other members or behaviour.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.Data;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class ReportsTabViewModel : ViewModelBase
    {
        ILocalDataStore _settings;
        IUnityContainer _container;

        public ReportsTabViewModel(ILocalDataStore localStore, IUnityContainer container) : base(container)
        {
            _settings = localStore;
            _container = container;
        }
    }
}
