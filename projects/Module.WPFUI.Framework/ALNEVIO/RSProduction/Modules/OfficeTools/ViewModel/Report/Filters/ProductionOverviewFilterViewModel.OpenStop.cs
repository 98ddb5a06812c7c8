/*
 * Opens a stop editor from the production overview filter by running a script that clones a view
 * model by a fixed key, hands it the current edit item and shows it as a popup.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;

using ALNEVIO.RSProduction.Data.Client;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;


using ALNEVIO.RSProduction.Framework.UI.Model;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters {
    /// <summary>
    /// Class  : ProductionOverviewFilterViewModel
    /// </summary>
    public partial class ProductionOverviewFilterViewModel : FilterViewModelBase {
        /// <summary>
        /// Opens a stop.
        /// </summary>
        private void OpenStop(object stop) {

            // The script sets RSStopItem before calling OpenPopup, so the popup opens already
            // bound to _this.EditItem.
            python.ExecuteExpression(@"
from WindowLib import *
import WindowLib
import ViewModelLib
editStopVM = ViewModelLib.CloneVM(""20f8bf06-e7c8-4121-b8b9-cbba4025643e"")
editStopVM.RSStopItem = _this.EditItem
WindowLib.OpenPopup(editStopVM)
                ", stop, this);
        }
    }
}
