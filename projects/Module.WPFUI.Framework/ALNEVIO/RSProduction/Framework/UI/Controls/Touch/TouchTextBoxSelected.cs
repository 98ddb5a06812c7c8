using GalaSoft.MvvmLight.Messaging;


namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    /// <summary>
    /// This message is used to identify in which textbox or validationcontrol the message is sent, only one message is allowed
    /// </summary>
    public class TouchTextboxSelected : MessageBase
    {
        /// <summary>
        /// RSTouchTextBox sends this with Text left null and reacts only to the message type.
        /// </summary>
        public string Text { get; set; }
    }
}
