/*
 * Turns a bound value into a localized, prefixed string, using the binding parameter as the
 * prefix; the static Convert lets code outside bindings call the same logic.
 */
using System;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System.Globalization;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class PrefixStringLanguageConverter : IValueConverter
    {
        public static string Convert(object value, object parameter)
        {
            // The lookup runs only when the parameter is a string and the value's text is
            // non-empty; otherwise the value's text is returned unchanged.
            if (parameter is string && value.ToString().Length > 0)
            {
                return ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLocalPrefixStringAutoUpperCaseDontAddMissing(parameter.ToString(), value.ToString());
            }

            return value.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
