/*
 * Value converter that turns a bool into a WPF Color for highlighting, and it converts one way
 * only.
 */
using System;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public class HighlightConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Value is unboxed straight to bool, so null or a non-bool input throws. True gives
            // opaque (0,255,150); false gives opaque (223,235,244).
            if (((bool)(value))) {
                System.Windows.Media.Color col = new System.Windows.Media.Color();
                col.A = 255;
                col.R = 0;
                col.G = 255;
                col.B = 150;
                return col;
            }
            System.Windows.Media.Color normal = new System.Windows.Media.Color();
            normal.A = 255;
            normal.R = 223;
            normal.G = 235;
            normal.B = 244;
            return normal;
        }

        /// <summary>
        /// Converting back always throws, so only source-to-target bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
