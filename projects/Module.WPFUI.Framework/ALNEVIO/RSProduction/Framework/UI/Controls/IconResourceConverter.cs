/*
 * Turns a bound icon value into an image path: a bare file name gets a resource prefix, any other
 * value passes through, and ConvertBack always returns null.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public class IconResourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (value is string)
            {
                var s = value as string;
                if (String.IsNullOrWhiteSpace(s))
                    return null;

                // A semicolon marks a path that is already qualified, so "save.png" becomes
                // "/RSPResource;component/Images/save.png" while "/X;component/a.png" is returned
                // unchanged.
                if (!s.Contains(";"))
                {
                    return "/RSPResource;component/Images/" + s;
                }
                else
                    return s;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
