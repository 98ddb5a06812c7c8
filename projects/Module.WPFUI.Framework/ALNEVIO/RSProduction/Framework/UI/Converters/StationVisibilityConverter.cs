/*
 * Shows an element only for stop items whose _CategorizedStop object has a non-null Station
 * property; any other input, including null, gives Collapsed.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Windows.Data;
using System.Windows;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class StationVisibilityConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is RSStopItem))
                return Visibility.Collapsed;

            RSStopItem re = value as RSStopItem;

            if (re != null)
            {
                // dynamic defers member lookup to run time, so the object's type does not need to
                // be known here.
                dynamic dynamicInspector = re._CategorizedStop;

                // The && short-circuits, so Station is read only after TypeHelper.PropertyExists
                // has returned true for it.
                if (TypeHelper.PropertyExists(dynamicInspector, "Station") && dynamicInspector.Station != null)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
