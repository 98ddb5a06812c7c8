/*
 * Pairs one energy type item with a flag recording whether it is selected.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Module.WPFUI.Framework.UI.ViewModel {
    public class EnergyTypeSelection {
        public IRSProxyItem EnergyType { get; set; }
        public bool IsSelected { get; set; }
    }
}
