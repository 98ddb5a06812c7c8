/*
 * Returns a language code for a binding: the current user's language code if one is set, else the
 * code of the first language the data model marks as default, else the string "Error".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class GetCurrentLanguage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Typed as dynamic, so Language and Code are resolved at run time; when
            // Environment.Current is null the result is null and the fallback path runs.
            dynamic currentUser = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current?.CurrentUser;

            if (currentUser != null && currentUser.Language != null)
            {
                return currentUser.Language.Code;
            }

            // Any exception in the default-language lookup is swallowed and leads to the "Error"
            // result, including a failed run-time binding on the dynamic items.
            try
            {
                IDataModel instance = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current?.Model;
                var defaultLanguage = (from l in instance?.GetItems(DataRepositoryShared.RSEntityTypes.RSLanguage, true).Cast<dynamic>() where l.IsDefault select l)?.FirstOrDefault();

                if (defaultLanguage != null)
                {
                    return defaultLanguage.Code;
                }
            }
            catch
            {
            }

            return "Error";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
