/*
 * Declares the operator tools main view model, which fills the producing units menu and tracks the
 * selected unit.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows.Controls;
namespace Module.WPFUI.Framework
{
	public interface IOperatorToolsMainViewModel : IViewModelBase
    {
        /// <summary>
        /// Same three overloads as IOperatorToolsModule: by terminal ID, by many items, by one
        /// item.
        /// </summary>
        void PopulateProducingUnitsMenu(Guid terminalID);
        void PopulateProducingUnitsMenu(IEnumerable<IRSProxyItem> pus);
        void PopulateProducingUnitsMenu(IRSProxyItem pu);
        
        UserControl ProducingUnitMenuTemplate { get; set; }
        /// <summary>
        /// The selected unit is typed as object.
        /// </summary>
        object SelectedProducingUnit { get; set; }
    }
}
