/*
 * Maps a bound value to an icon path through IconHelper, with the icon size picked from a string
 * converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is string)
            {
                // Upper-casing makes the size words case-insensitive, so "l", "Large" and "LARGE"
                // all select the large size.
                string param = ((string)parameter).ToUpper();
                switch (param)
                {
                    case "L":
                    case "LARGE":
                        return IconHelper.GetRelevantIconPath(value, IconHelper.Size.Large);
                    case "M":
                    case "MEDIUM":
                        return IconHelper.GetRelevantIconPath(value, IconHelper.Size.Medium);

                    case "S":
                    case "SMALL":
                        return IconHelper.GetRelevantIconPath(value, IconHelper.Size.Small);

                }
            }

            // Reached when the parameter is not a string or matches no case, for example "XL" or a
            // number, which gives the medium size.
            return IconHelper.GetRelevantIconPath(value, IconHelper.Size.Medium);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
