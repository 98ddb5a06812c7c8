/*
 * Produces the caption text for a stop item: the category's caption when one is set, otherwise a
 * micro-stop or uncategorized label. These labels come from the static Environment when it is set
 * and from hard-coded strings when it is not.
 */
using System;
using System.Windows.Data;

using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class CategoryTextConverter: IValueConverter
    {
        /// <summary>
        /// Static, so one assignment serves every instance of the converter; it must be set before
        /// bindings evaluate for the labels to go through GetLanguageString.
        /// </summary>
        public static IEnvironment Environment
        {
            set;
            get;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Anything that is not an RSStopItem, including null, yields null.
            if (value == null || !(value is RSStopItem))
                return null;

            RSStopItem item = value as RSStopItem;

            if (item != null)
            {
                if (item.Category == null)
                {
                    if (Environment == null)
                    {
                        return item.IsMicroStop ? "Mikrostopp" : "Okategoriserat";
                    }
                    else
                    {
                        return item.IsMicroStop ? Environment.GetLanguageString("GENERAL_MICROSTOP:sv-SE|Mikrostopp|en-EN|Micro stop", true) :
                                                 Environment.GetLanguageString("GENERAL_UNCATEGORIZED:sv-SE|Kod saknas|en-EN|Reason code needed", true);
                    }
                }

                return item.Category.Caption;
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
