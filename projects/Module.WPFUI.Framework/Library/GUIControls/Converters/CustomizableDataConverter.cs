/*
 * Telerik drag-drop data converter whose three behaviors can be supplied as delegates at run time.
 * Each override calls its delegate when one is set. Otherwise CanConvertTo defers to the base
 * class, ConvertTo returns null and GetConvertToFormats returns an empty array.
 */
namespace Library.GUIControls.Converters
{
    using System;
    using System.Windows;
    using Telerik.Windows.DragDrop.Behaviors;

    public class CustomizableDataConverter : DataConverter
    {
        public Func<object, bool> CanConvertToFunction { get; set; }

        public override bool CanConvertTo(string format)
        {
            if (CanConvertToFunction != null)
                return CanConvertToFunction(format);
            return base.CanConvertTo(format);
        }

        public Func<object, object, object> ConvertToFunction { get; set; }

        public override object ConvertTo(object data, string format)
        {
            if (this.ConvertToFunction != null)
                return this.ConvertToFunction(data, format);
            return null;
        }

        public Func<object> GetConvertToFormatsFunction { get; set; }

        public override string[] GetConvertToFormats()
        {
            // The result is cast with "as", so a delegate returning anything other than a string
            // array makes this return null.
            if (GetConvertToFormatsFunction != null)
                return GetConvertToFormatsFunction() as string[];
            return new string[0];
        }
    }
}
