/*
 * Chooses black or white text for a highlight color by its plain average brightness. It also
 * offers HSL-style hue and saturation helpers for Color values.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class HighlightedTextSolidColorBrushFromColorConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color res = new Color();
            // Unboxing cast: the bound value must be a Color.
            Color val = (Color)value;

            // For example, (255,255,153) gives 663/765 ≈ 0.87, which is above 0.8, so the text is
            // black; mid-gray (128,128,128) gives about 0.5 and gets white.
            if (GetBrightness(val) > 0.8)
            {
                res = Colors.Black;
            }
            else
            {
                res = Colors.White;
            }

            return new SolidColorBrush(res);
        }

        public float GetBrightness(Color color)
        {
            // Unweighted mean of R, G and B scaled to 0..1.
            return ((float)(color.R) + color.G + color.B) / 3 / 255;
        }

        public float GetHue(Color color)
        {
            // Gray has no hue, and returning early also avoids dividing by diff = 0 below.
            if (color.R == color.G && color.G == color.B)
                return 0; // 0 makes as good an UNDEFINED value as any        

            float r = color.R / 255.0f;
            float g = color.G / 255.0f;
            float b = color.B / 255.0f;

            float hue = 0.0f;
            float max = r;
            float min = r;

            if (g > max) max = g;
            if (b > max) max = b;

            if (g < min) min = g;
            if (b < min) min = b;

            float diff = max - min;

            // The largest channel picks the 60-degree sector: pure green (0,255,0) gives 2 + 0/1 =
            // 2, then 120 degrees.
            if (r == max)
                hue = (g - b) / diff;
            else if (g == max)
                hue = 2 + (b - r) / diff;
            else if (b == max)
                hue = 4 + (r - g) / diff;

            hue = hue * 60;
            // A red-dominant color with b > g gives a negative value, which is wrapped into
            // 0..360.
            if (hue < 0) hue += 360;

            return hue;
        }

        public float GetSaturation(Color color)
        {
            float r = color.R / 255.0f;
            float g = color.G / 255.0f;
            float b = color.B / 255.0f;

            float s = 0;
            float max = r;
            float min = r;

            if (g > max) max = g;
            if (b > max) max = b;

            if (g < min) min = g;
            if (b < min) min = b;

            // Grays have zero saturation, and this also avoids dividing by zero below.
            if (max == min)
                return s;

            float l = (max + min) / 2.0f;

            // HSL saturation depends on lightness: pure red has max 1 and min 0, so l = 0.5 and s
            // = 1/1 = 1.
            if (l <= .5)
                return (max - min) / (max + min);
            else
                return (max - min) / (2.0f - max - min);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {            
            return null;
        }
    }
}
