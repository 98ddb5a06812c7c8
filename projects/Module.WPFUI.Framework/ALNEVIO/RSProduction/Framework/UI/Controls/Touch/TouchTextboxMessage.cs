using GalaSoft.MvvmLight.Messaging;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    /// <summary>
    /// Sent when a touch textbox is tapped. Sender is the bound ParentItem, not the control, so the
    /// receiver knows which item's PropertyName to edit.
    /// </summary>
    public class TouchTextboxMessage : MessageBase
    {
        /// <summary>
        /// The property name to bind to
        /// </summary>
        public string PropertyName
        {
            get;
            set;
        }
        /// <summary>
        /// The item to bound to
        /// </summary>
        public object Sender
        {
            get;
            set;
        }
        /// <summary>
        /// Creates a new Message
        /// </summary>
        /// <param name="propertyName">The properyname to bind to</param>
        /// <param name="sender">The item to send</param>
        public TouchTextboxMessage(string propertyName, object sender)
        {
            this.Sender = sender;
            this.PropertyName = propertyName;
        }
    }
}
