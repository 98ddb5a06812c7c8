/*
 * Turns a bound boolean into a new solid brush for WPF bindings: false gives green and true gives
 * red. ConvertBack returns DependencyProperty.UnsetValue, so the binding never writes back.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    /// <summary>
    /// Converter to convert a Pass/Warn boolean to Green for False and Red for True.
    /// </summary>
    public class BoolRedGreenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to bool, so a null or non-boolean binding value throws
            // instead of yielding a colour.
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
