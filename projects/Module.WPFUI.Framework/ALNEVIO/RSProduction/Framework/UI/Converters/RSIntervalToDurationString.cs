/*
 * Formats the length of an item's interval as text. It reads IntervalStart and IntervalEnd
 * dynamically and fills any missing end with the current time. It then takes the absolute gap and
 * formats it with a time-span extension, in long form when the binding parameter parses as true.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils.Time;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class RSIntervalToDurationString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IRSProxyItem)
            {
                dynamic rsNodeItem = value;
                DateTime? itemIntStart = rsNodeItem.IntervalStart;
                DateTime? itemIntEnd = rsNodeItem.IntervalEnd;
                // This makes an open interval run up to now, and with both ends missing the result
                // is zero.
                if (itemIntStart == null) itemIntStart = RSDateTime.Now;
                if (itemIntEnd == null) itemIntEnd = RSDateTime.Now;
                TimeSpan res = new TimeSpan(0);
                // The order of the ends does not matter: start 10:00 with end 08:30 and the
                // reverse both give 1:30, and equal ends leave zero.
                if (itemIntStart != null && itemIntEnd != null && itemIntStart < itemIntEnd)
                {
                    res = (TimeSpan)(itemIntEnd - itemIntStart);
                }
                if (itemIntStart != null && itemIntEnd != null && itemIntStart > itemIntEnd)
                {
                    res = (TimeSpan)(itemIntStart - itemIntEnd);
                }
                bool longText = false;
                // Only a parameter whose text parses as true, such as "True", selects long text;
                // any other value or a failed parse keeps the short form.
                if (parameter != null) bool.TryParse(parameter.ToString(), out longText);
                return res.FormatTimeSpan(longText);
            }
            // Null or non-proxy values give an empty string rather than null.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
