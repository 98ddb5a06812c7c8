/*
 * Messenger message naming the item and property that failed validation.
 */
using GalaSoft.MvvmLight.Messaging;


namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public class ValidationErrorMessage : MessageBase
    {
        public string PropertyName;
        public object Item;
    }
}
