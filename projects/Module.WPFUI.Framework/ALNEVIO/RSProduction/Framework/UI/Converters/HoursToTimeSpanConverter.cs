/*
 * Converts a number of hours to a TimeSpan and converts back to whole hours.
 */
using System;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class HoursToTimeSpanConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            double convSec = System.Convert.ToDouble(value);
            return TimeSpan.FromHours(convSec);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            // The cast truncates toward zero, so 1 h 59 min gives 1.
            return (int)ts.TotalHours;
        }
    }
}
