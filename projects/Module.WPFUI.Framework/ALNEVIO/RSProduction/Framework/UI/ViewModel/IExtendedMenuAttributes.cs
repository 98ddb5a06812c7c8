/*
 * Declares a settable observable collection of proxy items used as extra menu entries.
 */
using System.Collections.ObjectModel;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public interface IExtendedMenuAttributes
    {
        ObservableCollection<IRSProxyItem> MenuItems { get; set; }
    }
}
