/*
 * Maps a number to a vertical gradient brush: green when it is zero or positive, red when it is
 * negative, and light gray when the input is null or not numeric.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class DoubleToRedOrangeGreenBrushConverter : IValueConverter
    {        
        public object Convert(object inValue, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (inValue == null)
                return new SolidColorBrush(Colors.LightGray);                            
            double inNumber = 0;            
            // The value is parsed from its ToString text, so numeric strings and boxed numbers
            // both work; parsing uses the current thread culture, not the binding culture.
            if (!Double.TryParse(inValue.ToString(), out inNumber))
            {
                return new SolidColorBrush(Colors.LightGray);
            }
            
            Color clrGreen = Color.FromArgb(255, 0x00, 0x80, 0x00);
            // A negative value turns #008000 into #FB0000, keeping blue at 0.
            if (inNumber < 0)
            {
                clrGreen.R = 0xFB;
                clrGreen.G = 0x00;                
            }             

            LinearGradientBrush brushGreen = new LinearGradientBrush();
            brushGreen.StartPoint = new System.Windows.Point(0.5, 0);
            brushGreen.EndPoint = new System.Windows.Point(0.5, 1);
            brushGreen.GradientStops.Add(new GradientStop { Color = clrGreen, Offset = 0.0 });
            // The bottom stop is 95% of each channel, truncated: 0x80 = 128 gives 121, and 0xFB =
            // 251 gives 238.
            brushGreen.GradientStops.Add(new GradientStop { Color = new Color { R = (byte)(clrGreen.R * 0.95), G = (byte)(clrGreen.G * 0.95), B = (byte)(clrGreen.B * 0.95), A = 255 }, Offset = 1.0 });
                                    
            return brushGreen;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {            
            return null;
        }
    }
}
