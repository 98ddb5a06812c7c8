/*
 * Supplies the list of items a reference property may point to. The binding parameter names the
 * property. Its reference info gives the target data type, and its optional expression query
 * decides whether a Python expression picks the items or all of them are sorted by caption.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ALNEVIO.RSProduction.Framework.UI.Converters
{
    public class ReferenceCollection : IValueConverter
    {
        /// <summary>
        /// Because the interface is implemented explicitly, these methods are reachable only
        /// through IValueConverter.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IRSProxyItem && parameter is string)
            {
                var ri = value as IRSProxyItem;
                var referenceInfo = ri.GetReferenceInfo(parameter.ToString());
                var exp = ri.GetExpressionQuery(parameter.ToString());
                // A null or empty expression skips scripting and returns every item of the
                // referenced type, ordered by Caption.
                if (exp != "" && exp!=null)
                {
                    // The script receives the source item and a collection of all items of the
                    // referenced type, and its result must be enumerable as proxy items.
                    dynamic res = ri.Python.ExecuteExpression(exp, ri, new ObservableCollection<IRSProxyItem>(ri.Model.GetItems(referenceInfo.ReferenceDataType, true)));
                    ObservableCollection<IRSProxyItem> resultList = new ObservableCollection<IRSProxyItem>();
                    // Results are copied in the order the expression returned them, without
                    // sorting.
                    foreach (var item in res)
                    {
                        resultList.Add(item);
                    }
                    return resultList;
                }
                else
                return new ObservableCollection<IRSProxyItem>(ri.Model.GetItems(referenceInfo.ReferenceDataType, true).OrderBy(x => x.Caption));
            }
            // Null is returned when the value is not a proxy item or the parameter is not a
            // string.
            return null;
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
