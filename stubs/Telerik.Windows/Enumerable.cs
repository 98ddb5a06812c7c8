// Stand-in for Telerik UI for WPF's enumerable extension: the items of an untyped sequence that are of the asked type.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable source)
        {
            return source.OfType<T>();
        }
    }
}
