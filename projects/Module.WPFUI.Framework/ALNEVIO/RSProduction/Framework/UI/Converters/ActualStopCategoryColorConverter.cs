/*
 * Maps a stop item to a Color, testing its stop flags before its category: setup, no-work-time and
 * micro stops each get a fixed color, an item without a category gets a fixed red, and only
 * otherwise is the category's own color used. ConvertBack always returns null.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ActualStopCategoryColorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ( value == null )
                return Colors.White;
            // The value must be an RSStopItem, because this direct cast throws for any other type.
            RSStopItem ri = (RSStopItem)value;

            if (ri == null)
                return Colors.White;

            // The flags are tested in this order, so an item flagged both as a setup stop and as a
            // micro stop gets the setup color.
            if (ri.IsSetupStop)
                return new Color() { R = 253, G = 253, B = 22, A = 255 };
            else if (ri.IsNoWorkTimeStop)
                return new Color() { R = 243, G = 143, B = 0, A = 255 };
            else if (ri.IsMicroStop)
                return new Color() { R = 249, G = 249, B = 249, A = 255 };

            if (ri.Category == null)
                return new Color() { R = 187, G = 16, B = 16, A = 255 };

            return ri.Category.Color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
