// Stand-in for Telerik UI for WPF's DataObjectHelper (Telerik.Windows.DragDrop.Behaviors): the
// dragged items of a type, read from a drag's data object or from the dragged items themselves.
using System;
using System.Collections;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.DragDrop.Behaviors
{
    public static class DataObjectHelper
    {
        public static bool GetDataPresent(object data, Type type)
        {
            return GetData(data, type).Cast<object>().Any();
        }

        /// <summary>The dragged items that are of the type (none when the data holds none).</summary>
        public static IEnumerable GetData(object data, Type type)
        {
            var dataObject = data as IDataObject;
            var items = dataObject == null ? data : dataObject.GetDataPresent(type) ? dataObject.GetData(type) : null;
            var list = items as IEnumerable;
            return (list == null || items is string ? new[] { items } : list.Cast<object>()).Where(type.IsInstanceOfType).ToList();
        }
    }
}
