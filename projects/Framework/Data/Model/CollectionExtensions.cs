using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// AddRange for the collections that have none of their own (ObservableCollection): the
    /// items are added one after another, in their order.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
