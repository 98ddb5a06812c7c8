/*
 * Carries the data of a request to open an external page as a routed event argument: the address,
 * whether to show it as a popup, and a page name.
 */
using Telerik.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public class OpenExternalPageEventArgs : RadRoutedEventArgs
    {

        public OpenExternalPageEventArgs() { }

        public OpenExternalPageEventArgs(System.Windows.RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

        public string URL
        {
            get;
            set;
        }
        public bool Popup
        {
            get;
            set;
        }
        public string PageName
        {
            get;
            set;
        }

    }
}
