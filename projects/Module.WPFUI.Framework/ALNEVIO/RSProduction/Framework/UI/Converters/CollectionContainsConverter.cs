/*
 * Three multi-value converters each answer whether one value appears in a collection passed among
 * the same binding inputs, and return a bool, Visible when found or Collapsed when found. All
 * three sort their inputs the same way, so the collection and the value can be bound in any order
 * in the MultiBinding. Matching calls each item's Equals, so a boxed int 3 in a List<int> matches
 * a bound int 3 but not a long 3. ConvertBack throws in every class, so the bindings must be
 * one-way.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class CollectionContainsConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first non-null value that implements IEnumerable is taken as the collection,
            // whatever its position in the values array. A string implements IEnumerable, but it is
            // not picked as the collection.
            var enumerable = values.Where(x => x != null && !(x is string) && x.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable))).FirstOrDefault() as IEnumerable;
            // The first non-null value that is a string or does not implement IEnumerable is the value being
            // looked for. If there is none, it stays null and nothing matches.
            var value = values.Where(x => x != null && (x is string || !x.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable)))).FirstOrDefault();

            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    // Example: values {List<string>{"a","b"}, "b"} give the list as the collection
                    // and "b" as the value, and the second item returns true here.
                    if (item.Equals(value))
                        return true;
                }
            }

            // Reached when no input is a collection, the collection is empty or no item equals the
            // value.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throwing here means a two-way binding fails as soon as the target changes.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same lookup as CollectionContainsConverter, but a found value shows the element and anything
    /// else collapses it, so it takes no layout space.
    /// </summary>
    public class CollectionContainsToVisiblityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumerable = values.Where(x => x != null && !(x is string) && x.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable))).FirstOrDefault() as IEnumerable;
            var value = values.Where(x => x != null && (x is string || !x.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable)))).FirstOrDefault();

            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    if (item.Equals(value))
                        return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Inverse of the previous converter: the element collapses when the value is found and stays
    /// visible otherwise, including when no collection is bound.
    /// </summary>
    public class CollectionContainsToVisiblityInvertedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumerable = values.Where(x => x != null && !(x is string) && x.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable))).FirstOrDefault() as IEnumerable;
            var value = values.Where(x => x != null && (x is string || !x.GetType().GetInterfaces().Contains(typeof(System.Collections.IEnumerable)))).FirstOrDefault();

            if (enumerable != null)
            {
                foreach (var item in enumerable)
                {
                    if (item.Equals(value))
                        return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
