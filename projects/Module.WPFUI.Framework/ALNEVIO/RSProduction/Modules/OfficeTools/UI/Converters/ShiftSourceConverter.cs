/*
 * Supplies a binding with every KompetensSkiftLag item from the current environment's model,
 * sorted by Benämning. The bound value is ignored, and conversion back leaves the source
 * unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class ShiftSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The Benämning value is read through dynamic at run time and cast to object so
            // OrderBy can compare it. Sorting is deferred, so an item without that member fails
            // only when the list is enumerated.
            return Environment.Current.Model.GetItems(RSEntityTypes.KompetensSkiftLag, true).OrderBy(s => (object)((dynamic)s).Benämning);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
