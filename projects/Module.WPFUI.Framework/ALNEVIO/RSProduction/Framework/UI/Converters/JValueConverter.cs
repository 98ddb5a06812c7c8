/*
 * Unwraps Json.NET JValue objects into plain values for controls and wraps edited values back into
 * a JValue.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class JValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is JValue)
                return (value as JValue).ToNet();

            // Anything that is not a JValue, including null, JObject and JArray, passes through
            // unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each write back builds a new JValue from the edited value instead of changing the
            // source token.
            return new JValue(value);
        }
    }
}
