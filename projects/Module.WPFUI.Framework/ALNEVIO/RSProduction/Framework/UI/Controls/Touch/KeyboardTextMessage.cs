/*
 * Carries text typed on the keyboard back to the selected proxy text box, which writes it into its
 * proxy item.
 */
using GalaSoft.MvvmLight.Messaging;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public class KeyboardTextMessage : MessageBase
    {
        public KeyboardTextMessage(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
