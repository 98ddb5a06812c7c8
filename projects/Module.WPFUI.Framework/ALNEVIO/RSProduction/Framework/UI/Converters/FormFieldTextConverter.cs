using System;
using System.Windows;
using System.Windows.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class FormFieldTextConverter : IValueConverter
    {
        /// <summary>
        /// Convert a DataFieldDefinition value into a string representation
        /// </summary>
        /// <param name="originalValue">Data value as a DataFieldDefinition</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">If there is a parameter it is used as a backup string representaiton of the Value</param>
        /// <param name="culture">Not used</param>
        /// <returns></returns>
        public object Convert(object originalValue, Type targetType, object parameter, CultureInfo culture)
        {
            IDataModel model = Environment.Current.Model;
            //check if item has guid as it's value, if so we probably have a DefinedDatafield or similiar and need to get the name
            if (model != null)
            {
                JValue jvalue = originalValue as JValue;
                if (jvalue != null)
                {
                    if(jvalue.Value != null) {
                        System.Guid temp;
                        // A scalar that parses as a Guid is treated as a reference, and the
                        // referenced item's name is shown in place of the raw identifier.
                        if (System.Guid.TryParse(jvalue.Value.ToString(), out temp))
                        {
                            var item = model.GetItem(temp);
                            if (item != null)
                                return item.ToString();
                        }
                    }
                }
                else
                {
                    JArray jarray = originalValue as JArray;
                    if(jarray != null)
                    {
                        List<object> results = new List<object>();
                        // Array entries that do not parse as Guids are skipped silently.
                        foreach(var item in jarray)
                        {
                            System.Guid temp;
                            if(System.Guid.TryParse(item.ToString(), out temp))
                            {
                                results.Add(model.GetItem(temp));
                            }
                        }
                        // Items not found in the model are dropped from the joined text. If every
                        // entry was a Guid but none resolved, the result is an empty string, not
                        // the fallback below.
                        if(results.Count > 0)
                        {
                            return String.Join(", ", results.Where(x=> x != null));
                        }
                    }
                }
            }

            // The parameter text is localized and shown as the fallback whenever no referenced
            // name was found.
            if (parameter != null && !String.IsNullOrEmpty(parameter.ToString()))
                return new LanguageConverter().Convert(null, null, parameter, null);

            //if no name from the previous check just output ToString() to at least output something
            return originalValue == null ? "null" : originalValue.ToString();

        }

        /// <summary>
        /// Can not be converted back and returns DependencyProperty.UnsetValue
        /// </summary>
        /// <param name="value">Formatted string</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
