/*
 * Converts a number of seconds to a TimeSpan and converts back to whole seconds.
 */
using System;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class SecondsToTimeSpanConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            double convSec = 0;
            if (value.GetType() == typeof(string))
            {
                // A string that does not parse leaves convSec at 0, giving TimeSpan.Zero instead
                // of an error.
                double.TryParse(value as string, out convSec);
            }
            else convSec = System.Convert.ToDouble(value);            

            return TimeSpan.FromSeconds(convSec);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            TimeSpan ts = (TimeSpan)value;
            // Truncates toward zero, so 90.9 seconds gives 90.
            return (int)ts.TotalSeconds;
        }
    }
}
