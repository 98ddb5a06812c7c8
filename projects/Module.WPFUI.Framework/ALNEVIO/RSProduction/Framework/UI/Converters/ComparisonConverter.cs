using System;
using System.Windows;
using System.Windows.Data;


namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ComparisonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gives null instead of false, so a bound radio button or checkbox can
            // show an indeterminate state.
            return value == null ? (bool?)null : value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only accept converting back if value is not null and equal to true
            return value != null && value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
