/*
 * Picks a font brush for a producing unit: black once the seconds left on its first active order
 * fall to or below the alarm threshold, white otherwise, using the same test as the visibility
 * converter.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ProducingUnitNextOrderAlarmFontColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is IRSProxyItem)
                {
                    // Both members are read dynamically. If either is missing or the comparison
                    // throws, the empty catch falls through to white. For example, 40 seconds left
                    // with a 60-second alarm gives black.
                    if (((dynamic)value).SecondsLeftOnFirstActiveOrder <= ((dynamic)value).SecondsLeftAlarmOnFirstActiveOrder)
                        return new SolidColorBrush(Colors.Black);
                }
            }
            catch
            {

            }
            return new SolidColorBrush(Colors.White);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
