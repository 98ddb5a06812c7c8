/*
 * Picks a readable text color for a background given as a brush, a Color or a hex string, and
 * caches each answer. Convert turns the input into a Color, checks the static cache, and otherwise
 * calls GetContrastColor, whose weighted-brightness test chooses dark gray or near-white. Fully
 * transparent backgrounds map to black.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ColorContrastConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every instance and never cleared, so each distinct background is computed once
        /// for the life of the process.
        /// </summary>
        static Dictionary<Color, Color> colorCache = new Dictionary<Color, Color>();
        static public Color GetContrastColor(Color background)
        {
            // Weighted RGB brightness from 0 to 255; for example #808080 gives 128*1000/1000 =
            // 128, and yellow #FFFF00 gives 225930/1000 = 225.
            int l = (background.R * 299 + background.G * 587 + background.B * 114) / 1000;
            Color res = new Color();
            // Above 136 the background counts as light and gets dark gray #333333, so yellow's 225
            // gets dark text while 128 falls to the else branch and gets light text.
            if (l > 136 || background.A == 0)
            {
                res.A = 255;
                res.R = 0x33;
                res.G = 0x33;
                res.B = 0x33;
            }
            else
            {
                res.A = 255;
                res.R = 248;
                res.G = 248;
                res.B = 248;
            }
            return res;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            Color crl = new Color();
            if (value is SolidColorBrush)
            {
                crl = (value as SolidColorBrush).Color;
            }
            else if (value is Color)
            {
                crl = (Color)value;
            }
            else if (value is string)
            {
                // A 9-character string is read as "#AARRGGBB", skipping the leading character, and
                // a 7-character one as "#RRGGBB" with opaque alpha; other lengths leave crl at its
                // all-zero default, whose alpha of 0 leads to black.
                if (!String.IsNullOrEmpty((string)value) && value.ToString().Length == 9)
                {                    
                    crl = Color.FromArgb(System.Convert.ToByte(value.ToString().Substring(1, 2), 16), System.Convert.ToByte(value.ToString().Substring(3, 2), 16), System.Convert.ToByte(value.ToString().Substring(5, 2), 16), System.Convert.ToByte(value.ToString().Substring(7, 2), 16));
                }
                else if (!String.IsNullOrEmpty((string)value) && value.ToString().Length == 7)
                {
                    crl = Color.FromArgb(System.Convert.ToByte("FF", 16), System.Convert.ToByte(value.ToString().Substring(1, 2), 16), System.Convert.ToByte(value.ToString().Substring(3, 2), 16), System.Convert.ToByte(value.ToString().Substring(5, 2), 16));
                }
            }
            else return value;

            if (colorCache.ContainsKey(crl)) return colorCache[crl];
            Color result = new Color();

            if (crl.A == 0)
            {
                result = Colors.Black;
            }
            else
            {
                result = GetContrastColor(crl);
            }
            if (!colorCache.ContainsKey(crl)) colorCache.Add(crl, result);
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {            
            return null;
        }
    }

}
