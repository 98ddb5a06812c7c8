/*
 * Defines a message type that adds nothing to the ViewMessageBase payload.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
    public class MenuChangedMessage : ViewMessageBase
    {
        public MenuChangedMessage() { }
    }
}
