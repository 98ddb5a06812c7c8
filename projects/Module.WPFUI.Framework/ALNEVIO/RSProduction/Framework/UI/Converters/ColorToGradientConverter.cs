/*
 * Turns a Color or hex string into a vertical gradient brush that darkens from top to bottom.
 * Convert parses the input and GetGradient builds the brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ColorToGradientConverter : IValueConverter
    {
        static public LinearGradientBrush GetGradient(Color color)
        {
            LinearGradientBrush brushGreen = new LinearGradientBrush();
            brushGreen.StartPoint = new System.Windows.Point(0.5, 0);
            brushGreen.EndPoint = new System.Windows.Point(0.5, 1);
            brushGreen.GradientStops.Add(new GradientStop { Color = color, Offset = 0.0 });
            // The bottom stop scales each channel by 0.7 and truncates, so R=200 becomes 140, and
            // it is always fully opaque.
            brushGreen.GradientStops.Add(new GradientStop { Color = new Color { R = (byte)(color.R * 0.7), G = (byte)(color.G * 0.7), B = (byte)(color.B * 0.7), A = 255 }, Offset = 1.0 });
            return brushGreen;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            // Strings of five characters or fewer and any other type keep Transparent, which
            // yields a gradient from transparent to opaque black.
            Color clr = Colors.Transparent;
            if (value is Color)
            {
                clr = (Color)value;
            }
            else if (value is string && (value as string).Length > 5)                
            {
                string strClr = value.ToString();
                // After the optional '#' is removed, six digits are read as RRGGBB with alpha FF
                // and eight as AARRGGBB.
                if (strClr.StartsWith("#")) { strClr = strClr.Substring(1); }
                if (strClr.Length == 6)
                {
                    clr = Color.FromArgb(System.Convert.ToByte("FF", 16), System.Convert.ToByte(strClr.Substring(0, 2), 16), System.Convert.ToByte(strClr.Substring(2, 2), 16), System.Convert.ToByte(strClr.Substring(4, 2), 16));
                }
                else if (strClr.Length == 8)
                {
                    clr = Color.FromArgb(System.Convert.ToByte(strClr.Substring(0, 2), 16), System.Convert.ToByte(strClr.Substring(2, 2), 16), System.Convert.ToByte(strClr.Substring(4, 2), 16), System.Convert.ToByte(strClr.Substring(6, 2), 16));
                }
                else
                {
                    // Any other length reads four hex pairs starting at index 1.
                    clr = Color.FromArgb(System.Convert.ToByte(strClr.Substring(1, 2), 16), System.Convert.ToByte(strClr.Substring(3, 2), 16), System.Convert.ToByte(strClr.Substring(5, 2), 16), System.Convert.ToByte(strClr.Substring(7, 2), 16));
                }                
            }

            return GetGradient(clr);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {            
            return null;
        }
    }
}
