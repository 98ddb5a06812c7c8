/*
 * A navigation message with an added public callback field, which stays null unless the sender
 * assigns it.
 */
namespace ALNEVIO.RSProduction.Framework.UI.UIHelpers
{
    public class LaptimeNavigateMessage : Infrastructure.Messages.NavigateMessage
    {
        public LaptimeNavigateMessage() : base() { }

        public System.Action callBack;
    }
}
