/*
 * Three one-way WPF value converters that turn a binding value or its string parameter into
 * something drawn from the shared Environment.Current: a model item looked up by Guid, a user
 * control built from XAML text found by a property path, or the result of a Python expression.
 * Each Convert method swallows exceptions and then falls back to the incoming value, an error
 * control or null. Every ConvertBack returns DependencyProperty.UnsetValue, so these bindings
 * never write back to their source.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.UI.Converters {
    public class GuidToItemConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // The value is tried before the parameter; if the value is a string that does not
                // parse as a Guid, the parameter is tried next. For example, value "abc" with a
                // parameter holding a valid Guid string looks up the parameter's Guid.
                if (value is string || parameter is string) {
                    if (Environment.Current != null) {
                        Guid guid;
                        if (value is string && Guid.TryParse(value as string, out guid)) {
                            return Environment.Current.Model.GetItem(Guid.Empty, guid, false);
                        } else if (parameter is string && Guid.TryParse(parameter as string, out guid)) {
                            return Environment.Current.Model.GetItem(Guid.Empty, guid, false);
                        }
                    }
                }
            } catch { }

            // Reached when neither string parses, no environment is set or the lookup throws, so
            // the binding sees its original value unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // UnsetValue tells the binding engine that no value was produced, so nothing is pushed
            // back to the source.
            return DependencyProperty.UnsetValue;
        }

    }
    public class XamlGraphContentSettingsConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // The parameter is a property path evaluated against Environment.Current.
                if (parameter is string && Environment.Current != null) {
                    var property = parameter as string;
                    dynamic propertyData = TypeHelper.GetPropertyValueFromPath(Environment.Current, property);
                    
                    // propertyData is dynamic, so a missing XAMLSource or Value member fails only
                    // at run time; that exception is caught and the error control below is
                    // returned.
                    return XamlService.CreateUserControl(propertyData.XAMLSource.Value);
                }
            } catch { }
            // Returned when the parameter is not a string, no environment is set or building the
            // control throws.
            return XamlService.CreateUserControl("<TextBlock Text='Error: Unable to create control with selected template'/>");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }


    }
    public class PythonConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                string code = "";

                Guid guid;
                // A Guid parameter selects a stored item whose Code supplies the expression; any
                // other string parameter is used directly as the expression text.
                if (parameter is string && Guid.TryParse(parameter as string, out guid)) {
                    dynamic item = Environment.Current.Model.GetItem(guid);
                    if (item != null)
                        code = item.Code.ToString();
                } else if (parameter is string) {
                    code = parameter as string;
                }

                // With no parameter, or with no item found for the Guid, code stays empty and the
                // bound value is passed through unchanged below.
                if (!string.IsNullOrEmpty(code)) {
                    var host = Environment.Current.PythonHost;
                    var scope = host.CreateEmptyScopeWithEnvironment();
                    // The bound value is visible to the expression under the name "item".
                    scope.SetVariable("item", value);
                    return host.ExecuteExpression(code, scope);
                }
            } catch {
                // A failing lookup or script returns null here, not the incoming value.
                return null;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }

    }

}
