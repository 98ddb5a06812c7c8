/*
 * Turns a Base64 string from a binding into a WPF BitmapImage by decoding it to bytes and loading
 * them through a memory stream; converting back is refused.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class Base64ToImageSourceConverter : IValueConverter
    {
        private BitmapImage PhotoConvert(string value)
        {
            BitmapImage bitmapImage = null;
            // Null or empty input skips decoding and yields null, so the bound image shows
            // nothing.
            if (!string.IsNullOrEmpty(value))
            {
                // Throws FormatException when the text is not valid Base64.
                var photo = System.Convert.FromBase64String(value);
                bitmapImage = new BitmapImage();
                // The stream source must be set between BeginInit and EndInit, and EndInit then
                // loads the image.
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = new MemoryStream(photo);
                bitmapImage.EndInit();
            }
            return bitmapImage;

        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return PhotoConvert((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
