/*
 * Picks a Color for a stop item from its category alone, without looking at the setup or
 * no-work-time flags; ConvertBack always returns null.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class CategoryColorConverter : IValueConverter
    {

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ( value == null )
                return null;
            RSStopItem ri = (RSStopItem)value;
            // Without a category, micro stops show white and every other stop shows red, while a
            // null value returns null rather than a color.
            if (ri.Category == null)
            {
                if (ri.IsMicroStop)
                    return Colors.White;


                return Colors.Red;

            }
            return ri.Category.Color;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
