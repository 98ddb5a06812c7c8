/*
 * Tells whether the bound value is one of the items held in the converter's own SelectedItems
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    /// <summary>
    /// Deriving from FrameworkElement lets SelectedItems be a dependency property, so it can be
    /// filled by a binding declared on the converter in XAML.
    /// </summary>
    public class IsInCollectionConverter : FrameworkElement, IValueConverter
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(object), typeof(IsInCollectionConverter), new PropertyMetadata(null));

        public object SelectedItems
        {
            get { return GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (SelectedItems == null)
                return false;

            // The cast needs a sequence whose items are reference types, such as a List<string>;
            // Contains then compares with default equality.
            List<object> items = ((IEnumerable<object>)SelectedItems).ToList();
            if (items.Contains(value))
                return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
