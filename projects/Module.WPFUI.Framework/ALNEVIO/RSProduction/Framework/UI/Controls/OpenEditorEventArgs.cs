/*
 * Carries the data of a request to open an editor as a routed event argument: the item, the
 * content to edit and the name of the property it came from.
 */
using Telerik.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public class OpenEditorEventArgs : RadRoutedEventArgs
    {

        public OpenEditorEventArgs() { }

        public OpenEditorEventArgs(System.Windows.RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

        /// <summary>
        /// Typed as object, so a handler must cast it to the item type it expects.
        /// </summary>
        public object Item
        {
            get;
            set;
        }
        public object Content
        {
            get;
            set;
        }
        public string PropertyName
        {
            get;
            set;
        }
    }
}
