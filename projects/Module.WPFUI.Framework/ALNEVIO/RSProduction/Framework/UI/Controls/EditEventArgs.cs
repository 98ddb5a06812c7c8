/*
 * Carries the proxy item and the name of its property that an edit concerns, as the payload of a
 * Telerik routed event.
 */
using System.Windows;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public class EditEventArgs : Telerik.Windows.RadRoutedEventArgs
    {
        public EditEventArgs()
        {
        }


        public EditEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// Left null by both constructors and set by whoever raises the event.
        /// </summary>
        public IRSProxyItem Item { get; set; }

        public string PropertyName { get; set; }
   }
}
