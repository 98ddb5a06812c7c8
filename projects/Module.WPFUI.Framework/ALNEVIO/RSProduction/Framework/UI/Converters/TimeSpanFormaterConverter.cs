/*
 * Formats a bound TimeSpan for display through the FormatTimeSpan extension with both flags false;
 * any other value, null included, shows as an empty string, and converting back throws.
 */
using System;
using System.Windows.Data;
using ALNEVIO.RSProduction.Utils.Time;
using System.Globalization;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class TimeSpanFormaterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                TimeSpan ts = (TimeSpan) value;
                return ts.FormatTimeSpan(false, false);
            }

            return ""; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
