/*
 * Returns the parameter scaled by the bound value read as a percentage, for example value 25 with
 * parameter 200 gives 200 * (25 / 100) = 50.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class PercentMultiplierConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A failed TryParse leaves 0, so a null or non-numeric value gives 0; parsing follows
            // the current culture.
            double.TryParse(value?.ToString(), out double val);
            double.TryParse(parameter.ToString(), out double par);

            return par * (val / 100);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always returns 0, whatever the edited value.
            return 0;
        }
    }
}
