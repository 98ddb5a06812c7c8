// Stands in for the Deedle library: building series from key/value pairs and the statistics its
// callers take of double series (missing values are skipped).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Deedle
{
    public static class KeyValue
    {
        public static KeyValuePair<K, V> Create<K, V>(K key, V value) => new KeyValuePair<K, V>(key, value);
    }

    public static class SeriesExtensions
    {
        /// <summary>A series of the pairs in their order; a repeated key throws.</summary>
        public static Series<K, V> ToSeries<K, V>(this IEnumerable<KeyValuePair<K, V>> pairs) => new Series<K, V>(pairs);

        /// <summary>The sum of the values; 0 when there are none.</summary>
        public static double Sum<K>(this Series<K, double> series) => series.Values.Sum();

        /// <summary>The mean of the values; NaN when there are none.</summary>
        public static double Mean<K>(this Series<K, double> series)
        {
            var values = series.Values.ToList();
            return values.Count == 0 ? double.NaN : values.Sum() / values.Count;
        }

        /// <summary>The largest value; NaN when there are none.</summary>
        public static double Max<K>(this Series<K, double> series)
        {
            var values = series.Values.ToList();
            return values.Count == 0 ? double.NaN : values.Max();
        }
    }
}
