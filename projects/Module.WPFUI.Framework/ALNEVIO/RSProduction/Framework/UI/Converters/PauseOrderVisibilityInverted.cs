/*
 * Hides the bound element once any item in the bound sequence has a null IntervalEnd, read at run
 * time through dynamic; otherwise the element stays visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class PauseOrderVisibilityInverted : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Sequences of value types, null and non-sequences all give null here, so they end up
            // Visible.
            IEnumerable<dynamic> list = value as IEnumerable<dynamic>;
            if(list != null)
                if(list.Where(x => x.IntervalEnd == null).Count() > 0)
                    return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
