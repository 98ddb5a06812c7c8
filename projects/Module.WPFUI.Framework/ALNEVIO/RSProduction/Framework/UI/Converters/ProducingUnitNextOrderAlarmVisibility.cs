/*
 * Shows an alarm element only while a producing unit's first active order has no more seconds left
 * than its alarm threshold, and collapses it in every other case.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ProducingUnitNextOrderAlarmVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value is IRSProxyItem)
                {
                    // Equal values count as alarmed: 60 left with a 60 alarm is Visible, while 61
                    // left is Collapsed. Any failure in the dynamic member lookup is swallowed.
                    if (((dynamic)value).SecondsLeftOnFirstActiveOrder <= ((dynamic)value).SecondsLeftAlarmOnFirstActiveOrder)
                        return Visibility.Visible;
                }
            }
            catch
            {

            }
            // Null and non-proxy values also end here, and Collapsed also frees the element's
            // layout space.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
