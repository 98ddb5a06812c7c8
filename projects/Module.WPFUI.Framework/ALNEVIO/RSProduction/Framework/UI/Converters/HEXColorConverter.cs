/*
 * Builds a vertical gradient brush from a hex color string such as a six-digit "RRGGBB" or a
 * nine-character "#AARRGGBB". The top stop is the parsed color and the bottom stop is slightly
 * darker and opaque.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class HEXColorConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;            
            Color clr;
            //Support conversion applied binding directly to Color
            if (value is Color)
            {
                clr = (Color)value;
            }
            //Support conversion applied binding to ColorItem.Argb
            string strVal = value.ToString();
            // Six characters mean RRGGBB with opaque alpha; any other length is read as four hex
            // pairs from index 1, which fits "#AARRGGBB".
            if (strVal.Length == 6)
            {
                clr = Color.FromArgb(System.Convert.ToByte("FF", 16), System.Convert.ToByte(strVal.Substring(0, 2), 16), System.Convert.ToByte(strVal.Substring(2, 2), 16), System.Convert.ToByte(strVal.Substring(4, 2), 16));
            }
            else
            {
                clr = Color.FromArgb(System.Convert.ToByte(strVal.Substring(1, 2), 16), System.Convert.ToByte(strVal.Substring(3, 2), 16), System.Convert.ToByte(strVal.Substring(5, 2), 16), System.Convert.ToByte(strVal.Substring(7, 2), 16));
            }            
            
            LinearGradientBrush brushGreen = new LinearGradientBrush();
            brushGreen.StartPoint = new System.Windows.Point(0.5, 0);
            brushGreen.EndPoint = new System.Windows.Point(0.5, 1);
            brushGreen.GradientStops.Add(new GradientStop { Color = clr, Offset = 0.0 });
            // Each channel is scaled by 0.95 and truncated, so 200 becomes 190, and alpha is
            // forced to 255.
            brushGreen.GradientStops.Add(new GradientStop { Color = new Color { R = (byte)(clr.R * 0.95), G = (byte)(clr.G * 0.95), B = (byte)(clr.B * 0.95), A = 255 }, Offset = 1.0 });
                                    
            return brushGreen;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {            
            return null;
        }
    }
}
