/*
 * Shows an element only when a bound sequence contains a matching pause entry. The entries are
 * read dynamically through their ProducingUnit and IntervalEnd members, and the optional parameter
 * is a Guid string naming the producing unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class PauseOrderVisibility : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;

            // The "as" cast succeeds for sequences of reference types through covariance; anything
            // else becomes null and the result is Collapsed.
            IEnumerable<dynamic> dvalue = value as IEnumerable<dynamic>;
            if (dvalue != null)
            {
                if (parameter != null)
                {
                    var env = UI.Model.Environment.Current;
                    // The parameter text must be a valid Guid, otherwise the Guid constructor
                    // throws; the item comes from the current environment's model.
                    var pu = env.Model.GetItem(new Guid(parameter.ToString()));
                    if (dvalue.Where(x => x.ProducingUnit == pu).Count() > 0) return System.Windows.Visibility.Visible;
                }
                else if (dvalue.Where(x => x.IntervalEnd == null).Count() > 0) return System.Windows.Visibility.Visible;
            }            
            return System.Windows.Visibility.Collapsed;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {            
            return null;
        }
    }
}
