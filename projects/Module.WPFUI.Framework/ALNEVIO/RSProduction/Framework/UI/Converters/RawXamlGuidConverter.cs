/*
 * Finds a widget item in the current model by Guid and returns the raw XAML text that XamlService
 * builds from the item's XAMLSource. On any failure it logs an error and returns a fixed error
 * string instead.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Utils;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class RawXamlGuidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Guid widgetGuid = Guid.Empty;
            dynamic dynWidget = null;
            // The parameter wins: the bound value is looked at only when the parameter is null or
            // does not parse as a Guid.
            if(parameter != null && Guid.TryParse(parameter.ToString(), out widgetGuid))
            {
                dynWidget = Environment.Current.Model.GetItem(widgetGuid);
            }
            else if(value != null && Guid.TryParse(value.ToString(), out widgetGuid))
            {
                dynWidget = Environment.Current.Model.GetItem(widgetGuid);
            }
            // The item is dynamic, so XAMLSource is bound at run time, and PropertyExist guards
            // against items that lack it.
            if (dynWidget != null && TypeHelper.PropertyExist(dynWidget, "XAMLSource"))
            {
                // The Guid that found the item is passed as a string together with the text of
                // XAMLSource.Value.
                var rawXaml = XamlService.GetRawXaml(widgetGuid.ToString(), (string)dynWidget.XAMLSource.Value.ToString());
                return rawXaml;
            }
            else
            {
                // A missing or unparsable Guid, an unknown item and an item without XAMLSource all
                // end here, and the returned error text is shown where the XAML would be.
                Environment.Current.Log.Error("ERROR in RawXamlGuidConverter", "Convert");
                return "ERROR IN RawXamlGuidConverter";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
