/*
 * Value converter that turns a boolean into a vertical alignment for binding: true places the
 * element at the bottom, false at the top.
 */
using System;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Layout
{
    using System.Windows.Data;

    public class GridLayoutMenuVerticalAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes directly, so the source must be a bool: true gives Bottom, false gives Top,
            // and a null or non-bool value throws.
            return (bool)value
                ? VerticalAlignment.Bottom
                : VerticalAlignment.Top;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is supported; a two-way binding that pushes a value back
            // throws here.
            throw new NotImplementedException();
        }
    }
}
