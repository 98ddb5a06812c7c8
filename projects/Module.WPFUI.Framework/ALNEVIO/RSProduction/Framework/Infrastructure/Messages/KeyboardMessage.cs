/*
 * Defines two message types built on ViewMessageBase, so both carry its items, text and model.
 */
using System.Windows.Input;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
    /// <summary>
    /// Adds the pressed WPF key to the shared message payload.
    /// </summary>
    public class GlobalKeyInput : ViewMessageBase
    {
        public Key KeyPressed { get; set; }
    }

    public class KeyboardMessage : ViewMessageBase
    {
        public KeyboardMessage() { }
    }
}
