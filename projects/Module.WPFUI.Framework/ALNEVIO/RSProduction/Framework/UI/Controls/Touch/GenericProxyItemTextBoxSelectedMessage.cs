/*
 * Carries the proxy item and property name of the text box just tapped, for listeners to filter
 * on.
 */
using GalaSoft.MvvmLight.Messaging;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public class GenericProxyItemTextBoxSelectedMessage : MessageBase
    {
        public object ProxyItem { get; set; }
        public string PropertyName { get; set; }
    }
}
