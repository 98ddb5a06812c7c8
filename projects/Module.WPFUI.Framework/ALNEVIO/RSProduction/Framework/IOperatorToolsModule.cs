/*
 * Declares the contract for the operator tools module: filling the producing units menu from a
 * terminal, a set of units or one unit, and swapping the shell region's view.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Framework {
	public interface IOperatorToolsModule : IRSModule {
        /// <summary>
        /// The three overloads accept a terminal ID, a sequence of items or a single item.
        /// </summary>
        void PopulateProducingUnitsMenu(Guid terminalID);
        void PopulateProducingUnitsMenu(IEnumerable<IRSProxyItem> pus);
        void PopulateProducingUnitsMenu(IRSProxyItem pu);
        void SwitchShellRegion(IView view);
	}
}
