/*
 * Shows a favorite marker only for a proxy item that has a page set and whose FavoritedBy
 * collection contains the current user; any other value, including a non-proxy one, gives
 * Collapsed. ConvertBack returns DependencyProperty.UnsetValue, so bindings through it only run
 * one way.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class FavoriteMenuVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IRSProxyItem)
            {
                dynamic selectedPerson = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.CurrentUser;
                dynamic itemType = value as dynamic;

                if (itemType.Page == null)
                {
                    return Visibility.Collapsed;
                }

                // The item is read dynamically, so FavoritedBy is checked by name first; an item
                // without it falls through to Collapsed instead of throwing.
                if (TypeHelper.PropertyExists(itemType, "FavoritedBy"))
                {
                    // Membership is tested against the current user object itself, so the result
                    // depends on how the collection compares that user.
                    if (itemType.FavoritedBy.Contains(selectedPerson))
                    {
                        return Visibility.Visible;
                    }
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
