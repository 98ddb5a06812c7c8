/*
 * Requests the on-screen keyboard; the proxy text box sends it with a keyboard type ("numeric" or
 * empty) and its current text.
 */
using GalaSoft.MvvmLight.Messaging;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public class KeyboardMessage : MessageBase
    {
        public KeyboardMessage(string keyboardType, string text)
        {
            Text = text;
            KeyboardType = keyboardType;
        }

        public string KeyboardType { get; set; }
        public string Text { get; set; }
    }
}
