using System;
using System.Globalization;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    /// <summary>
    /// Translates a text into the user's language: the value, or the parameter when there is no
    /// value (a fixed label given in XAML or code).
    /// </summary>
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value ?? parameter)?.ToString();
            return text == null ? null : ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
