// The add measure point page the office tools module registers with its view; its steps
// (other settings, articles, header fields) are view models of their own. The header field step
// asks it which items a measure point may offer under the licences that are loaded.
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.AddMeasurePointWizard
{
    public class AddMeasurePointViewModel : ViewModelBase
    {
        public AddMeasurePointViewModel(IUnityContainer container) : base(container)
        {
        }

        /// <summary>
        /// The items a measure point may offer: those of product features that the loaded licences
        /// (the Act licence's among them) leave in; the others are left out.
        /// </summary>
        public static List<IRSProxyItem> FilterMeasurePointItemsOnActLicense(object measurePoint, IEnumerable<IRSProxyItem> items)
        {
            return Environment.Current.ProductFeatureHandler.Filter(items).ToList();
        }
    }
}
