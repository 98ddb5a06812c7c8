/*
 * Turns a bound boolean flag for a mail recipient into a new solid brush, green for false and red
 * for true, the same mapping as BoolRedGreenConverter. ConvertBack returns
 * DependencyProperty.UnsetValue, so the binding never writes back.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    /// <summary>
    /// Converter to convert if a given mailrecipient is allowed or not.
    /// </summary>
    public class MailRecipientConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string test = value.ToString();

            // The value must be a boxed bool, because any other type throws at this unboxing cast.
            if (!(bool)value)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
            }
            else
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
