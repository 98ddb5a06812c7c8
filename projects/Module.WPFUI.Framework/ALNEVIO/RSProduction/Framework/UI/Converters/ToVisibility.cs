/*
 * Turns a bound value into a Visibility: ToVisibility shows what is present, true or non-zero, and
 * ToVisibilityInverted gives the opposite result. Each class first fills its own static
 * Environment lazily from Environment.Current. A string parameter is then treated as a
 * configuration key: a boolean setting decides outright, and otherwise a Guid value is matched
 * against the parameter text. If neither decides, a chain of type checks on the value picks the
 * outcome, ending in a default.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ToVisibility : IValueConverter
    {
        /// <summary>
        /// Static, so one instance serves every ToVisibility binding; it may be assigned from
        /// outside, otherwise the first Convert call takes Environment.Current.
        /// </summary>
        public static IEnvironment Environment { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If Environment.Current is still null here, the property stays null, the parameter
            // branch is skipped, and the lookup is retried on the next call.
            if (Environment == null)
            {
                Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            }

            // Only an exact string passes, which is what a plain text ConverterParameter in XAML
            // arrives as; any other parameter goes straight to the type checks.
            if (parameter != null && parameter.GetType() == typeof(string))
            {           // this means that there are parameters suplied by the caller
                if (Environment!=null)
                {
                    var cfgVal = Environment.GetConfigValue(null, parameter.ToString(), null);
                    bool visible = true;
                    // TryParse accepts only true or false, ignoring case and surrounding
                    // whitespace; null or any other text fails, so the Guid check and then the
                    // type checks run instead.
                    if (bool.TryParse(cfgVal, out visible))
                    {
                        if (visible)
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }

                    //means that the value may be a reference to an object, then the check is performed by id
                    if (value != null && value.GetType() == typeof(Guid))
                    {
                        // Guid.ToString gives the lowercase hyphenated form, so a parameter
                        // written with braces or without hyphens never matches; lowering both
                        // sides makes the case irrelevant.
                        if (value.ToString().ToLower() == parameter.ToString().ToLower())
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }
                }
            }

            // The order of branches matters: the null test must come before the GetType and
            // ToString calls further down, which would throw on null. Ints below 1 hide, e.g. 0 or
            // -3 collapse and 1 shows.
            if (value is int)
            {
                if ((int)value < 1)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            else if (value is double)
            {
                // 0.0 and negatives hide and 0.5 shows, as does NaN, since NaN <= 0 is false.
                if ((double)value <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            else if (value is Boolean)
            {
                if ((bool)value)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else if (value is string)
            {
                // Whitespace-only text such as "  " counts as empty and hides.
                if (string.IsNullOrWhiteSpace((string)value))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            else if (value == null)
                return Visibility.Collapsed;
            else if (value.GetType().BaseType == typeof(RSReferenceCollectionBase))
            {
                // BaseType is only the immediate base class, so a type deriving from
                // RSReferenceCollectionBase through another class does not match here; Count is
                // read through dynamic.
                if (((dynamic)value).Count > 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else if (value is System.Collections.IList && value.GetType().IsGenericType)
            {
                // Arrays and non-generic lists fail IsGenericType and fall through, so an empty
                // int[] ends up Visible at the last return. Generic lists, ObservableCollection<T>
                // included, are decided here by Count.
                if (((System.Collections.IList)value).Count <= 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            else if(value is Visibility)
            {
                // An existing Visibility passes through unchanged, Hidden included.
                return value;
            }
            else if (String.IsNullOrEmpty(value.ToString()))
            {
                // Any other object whose ToString returns null or empty hides.
                return Visibility.Collapsed;
            }
            else if (value is Color)
            {
                // Alpha 0 hides whatever the RGB channels hold, e.g. Colors.Transparent.
                if (((Color)value).A == 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(System.Collections.ObjectModel.ObservableCollection<>))
            {
                if (((dynamic)value).Count == 0)
                    return Visibility.Collapsed;
            }

            // Unmatched values, e.g. an enum value or any object with a non-empty ToString, show.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null, so nothing is converted back to the source.
            return null;
        }
    }

    /// <summary>
    /// Same steps as ToVisibility with each outcome swapped, except where noted. Its static
    /// Environment is separate, so setting one class's property leaves the other's untouched.
    /// </summary>
    public class ToVisibilityInverted : IValueConverter
    {
        public static IEnvironment Environment { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Environment == null)
            {
                Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            }

            if (parameter != null && parameter.GetType() == typeof(string))
            {           // this means that there are parameters suplied by the caller
                if (Environment != null)
                {
                    var cfgVal = Environment.GetConfigValue(null, parameter.ToString(), null);
                    bool visible = true;
                    if (bool.TryParse(cfgVal, out visible))
                    {
                        // A config value of false shows the element and true hides it.
                        if (!visible)
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }

                    //means that the value may be a reference to an object, then the check is performed by id
                    if (value != null && value.GetType() == typeof(Guid))
                    {
                        // Any Guid other than the one named in the parameter shows, and the
                        // matching one hides.
                        if (value.ToString().ToLower() != parameter.ToString().ToLower())
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }
                }
            }

            if (value is int)
            {
                if ((int)value < 1)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            else if (value is double)
            {
                // Written as > 0, so NaN shows here just as it does in ToVisibility, rather than
                // being inverted.
                if ((double)value > 0)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }

            else if (value is Boolean)
            {
                if ((bool)value)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            else if (value is string)
            {
                if (string.IsNullOrWhiteSpace((string)value))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            else if (value == null)
                return Visibility.Visible;
            else if (value.GetType().BaseType == typeof(RSReferenceCollectionBase))
            {
                if (((dynamic)value).Count <= 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else if (value is System.Collections.IList && value.GetType().IsGenericType)
            {
                if (((System.Collections.IList)value).Count <= 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            else if(value is Visibility)
            {
                // Visible becomes Collapsed, while both Hidden and Collapsed become Visible.
                if((Visibility)value == Visibility.Visible)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }

            else if (String.IsNullOrEmpty(value.ToString()))
            {
                return Visibility.Visible;
            }
            else if (value is Color)
            {
                if (((Color)value).A == 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }

            else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(System.Collections.ObjectModel.ObservableCollection<>))
            {
                if (((dynamic)value).Count == 0)
                    return Visibility.Visible;
            }

            // The default is Collapsed, the reverse of ToVisibility.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}
