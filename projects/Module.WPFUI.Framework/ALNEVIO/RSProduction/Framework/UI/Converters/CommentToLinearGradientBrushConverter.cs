/*
 * Turns a comment string into a vertical gradient brush: grey when the comment is null, empty or
 * whitespace, and green otherwise. ConvertBack throws NotImplementedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class CommentToLinearGradientBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color baseColor;

            if (string.IsNullOrWhiteSpace(value as string))
            {
                baseColor = Color.FromArgb(255, 150, 150, 150);
            }
            else
            {
                baseColor = Color.FromArgb(255, 50, 230, 50);
            }

            LinearGradientBrush b = new LinearGradientBrush();

            // Start and end points share x = 0.5, so the gradient runs straight from top to
            // bottom.
            b.StartPoint = new System.Windows.Point(0.5, 0.0);
            b.EndPoint = new System.Windows.Point(0.5, 1.0);

            b.GradientStops.Add(new GradientStop() { Color = baseColor, Offset = 0.0 });
            // The bottom stop darkens the base color: green (50,230,50) becomes (42,184,42), since
            // 50*0.85 = 42.5 truncates to 42, and grey (150,150,150) becomes (127,120,127).
            b.GradientStops.Add(new GradientStop() { Color = new Color() { R = (byte)(baseColor.R * 0.85), G = (byte)(baseColor.G * 0.8), B = (byte)(baseColor.B * 0.85), A = 255 }, Offset = 1.0 });

            return b;
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

    }

    
}
