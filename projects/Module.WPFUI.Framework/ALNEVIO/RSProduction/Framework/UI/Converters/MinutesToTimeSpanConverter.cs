/*
 * Converts a number of minutes to a TimeSpan and converts back to whole minutes.
 */
using System;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class MinutesToTimeSpanConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            // Fractional minutes keep seconds, so 2.5 becomes 00:02:30.
            double convSec = System.Convert.ToDouble(value);
            return TimeSpan.FromMinutes(convSec);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            // The cast truncates toward zero, so 2 min 59 s gives 2; the value must be a TimeSpan.
            return (int)ts.TotalMinutes;
        }
    }
}
