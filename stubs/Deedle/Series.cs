// Stands in for the Deedle library: a series of unique keys, each with a value or a missing value,
// kept in the order it was built; double series add key by key and divide by a number.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Deedle
{
    public class Series<K, V>
    {
        private readonly K[] keys;
        private readonly V[] values;
        private readonly bool[] present;
        private readonly Dictionary<K, int> index = new Dictionary<K, int>();
        private readonly ReadOnlyCollection<V> presentValues;

        public Series(IEnumerable<KeyValuePair<K, V>> pairs)
            : this(pairs.ToArray())
        {
        }

        public Series(IEnumerable<K> keys, IEnumerable<V> values)
            : this(keys.ToArray(), values.ToArray(), null)
        {
        }

        private Series(KeyValuePair<K, V>[] pairs)
            : this(pairs.Select(p => p.Key).ToArray(), pairs.Select(p => p.Value).ToArray(), null)
        {
        }

        internal Series(K[] keys, V[] values, bool[] present)
        {
            if (keys.Length != values.Length)
                throw new ArgumentException("Keys and values differ in number.");
            this.keys = keys;
            this.values = values;
            this.present = present ?? Enumerable.Repeat(true, keys.Length).ToArray();
            for (int i = 0; i < keys.Length; i++)
                index.Add(keys[i], i); // a repeated key throws
            presentValues = Array.AsReadOnly(values.Where((v, i) => this.present[i]).ToArray());
        }

        /// <summary>All keys in series order, those with a missing value included.</summary>
        public IEnumerable<K> Keys => Array.AsReadOnly(keys);

        /// <summary>The values that are not missing, in series order.</summary>
        public IEnumerable<V> Values => presentValues;

        public int KeyCount => keys.Length;

        public bool IsEmpty => keys.Length == 0;

        /// <summary>True when the key is in the series and holds a value.</summary>
        public bool ContainsKey(K key) => index.TryGetValue(key, out int i) && present[i];

        public V this[K key]
        {
            get
            {
                if (!index.TryGetValue(key, out int i))
                    throw new KeyNotFoundException("The key " + key + " is not in the series.");
                if (!present[i])
                    throw new InvalidOperationException("The value at " + key + " is missing.");
                return values[i];
            }
        }

        public K FirstKey() => IsEmpty ? throw new InvalidOperationException("The series is empty.") : keys[0];

        public K LastKey() => IsEmpty ? throw new InvalidOperationException("The series is empty.") : keys[keys.Length - 1];

        /// <summary>The last value that is not missing.</summary>
        public V LastValue()
        {
            for (int i = keys.Length - 1; i >= 0; i--)
                if (present[i])
                    return values[i];
            throw new InvalidOperationException("The series holds no value.");
        }

        /// <summary>Entries whose key is below the given key.</summary>
        public Series<K, V> Before(K key) => Select(k => Comparer<K>.Default.Compare(k, key) < 0);

        /// <summary>Entries whose key is above the given key.</summary>
        public Series<K, V> After(K key) => Select(k => Comparer<K>.Default.Compare(k, key) > 0);

        /// <summary>Entries whose key lies from lowest to highest, both included.</summary>
        public Series<K, V> Between(K lowest, K highest) =>
            Select(k => Comparer<K>.Default.Compare(k, lowest) >= 0 && Comparer<K>.Default.Compare(k, highest) <= 0);

        /// <summary>Entries holding a value for which the condition is true.</summary>
        public Series<K, V> Where(Func<KeyValuePair<K, V>, bool> condition) =>
            Pick(Enumerable.Range(0, keys.Length).Where(i => present[i] && condition(new KeyValuePair<K, V>(keys[i], values[i]))));

        public Series<K, V> SortByKey() =>
            Pick(Enumerable.Range(0, keys.Length).OrderBy(i => keys[i], Comparer<K>.Default));

        /// <summary>
        /// Fills each missing value with the nearest value before it (Forward) or after it
        /// (Backward); a missing value with none on that side stays missing.
        /// </summary>
        public Series<K, V> FillMissing(Direction direction)
        {
            var newValues = (V[])values.Clone();
            var newPresent = (bool[])present.Clone();
            int n = keys.Length, step = direction == Direction.Forward ? 1 : -1;
            bool have = false;
            V last = default(V);
            for (int j = 0, i = step > 0 ? 0 : n - 1; j < n; j++, i += step)
            {
                if (newPresent[i])
                {
                    have = true;
                    last = newValues[i];
                }
                else if (have)
                {
                    newValues[i] = last;
                    newPresent[i] = true;
                }
            }
            return new Series<K, V>(keys, newValues, newPresent);
        }

        /// <summary>
        /// Splits the series into one chunk per given key and makes one entry per chunk. Forward:
        /// a chunk holds the keys from its key up to the next given key (the last one up to the
        /// end); Backward: the keys after the previous given key up to and with its own. Keys
        /// outside every chunk are dropped. Each chunk's new key and value come from the
        /// selectors, which get the chunk's key and its entries (possibly none).
        /// </summary>
        public Series<TNewKey, R> Resample<TNewKey, R>(IEnumerable<K> keys, Direction direction,
            Func<K, Series<K, V>, R> valueSelector, Func<K, Series<K, V>, TNewKey> keySelector)
        {
            var comparer = Comparer<K>.Default;
            var chunkKeys = keys.Distinct().OrderBy(k => k, comparer).ToArray();
            var members = chunkKeys.Select(k => new List<int>()).ToArray();
            for (int i = 0; i < this.keys.Length; i++)
            {
                int found = Array.BinarySearch(chunkKeys, this.keys[i], comparer);
                int chunk = found >= 0 ? found : direction == Direction.Forward ? ~found - 1 : ~found;
                if (chunk >= 0 && chunk < chunkKeys.Length)
                    members[chunk].Add(i);
            }
            var newKeys = new TNewKey[chunkKeys.Length];
            var newValues = new R[chunkKeys.Length];
            for (int c = 0; c < chunkKeys.Length; c++)
            {
                var part = Pick(members[c]);
                newKeys[c] = keySelector(chunkKeys[c], part);
                newValues[c] = valueSelector(chunkKeys[c], part);
            }
            return new Series<TNewKey, R>(newKeys, newValues, null);
        }

        public static Series<K, V> operator +(Series<K, V> left, Series<K, V> right) => Combine(left, right, (a, b) => a + b);

        public static Series<K, V> operator *(Series<K, V> left, Series<K, V> right) => Combine(left, right, (a, b) => a * b);

        public static Series<K, V> operator /(Series<K, V> series, double divisor)
        {
            var newValues = series.values.Select(v => FromDouble(ToDouble(v) / divisor)).ToArray();
            return new Series<K, V>(series.keys, newValues, series.present);
        }

        internal bool TryGetValue(K key, out V value)
        {
            value = default(V);
            if (!index.TryGetValue(key, out int i) || !present[i])
                return false;
            value = values[i];
            return true;
        }

        internal K[] KeyArray => keys;

        /// <summary>True when every key is above the one before it.</summary>
        internal bool IsOrdered
        {
            get
            {
                try
                {
                    for (int i = 1; i < keys.Length; i++)
                        if (Comparer<K>.Default.Compare(keys[i - 1], keys[i]) >= 0)
                            return false;
                    return true;
                }
                catch (ArgumentException)
                {
                    return false; // keys that cannot be compared
                }
            }
        }

        private Series<K, V> Select(Func<K, bool> keyCondition) =>
            Pick(Enumerable.Range(0, keys.Length).Where(i => keyCondition(keys[i])));

        private Series<K, V> Pick(IEnumerable<int> positions)
        {
            var chosen = positions.ToArray();
            return new Series<K, V>(chosen.Select(i => keys[i]).ToArray(), chosen.Select(i => values[i]).ToArray(), chosen.Select(i => present[i]).ToArray());
        }

        /// <summary>
        /// Pairs the two series by key over the keys of both (sorted when both series are sorted,
        /// else the left keys then the right's others); a key missing on either side is missing in
        /// the result.
        /// </summary>
        private static Series<K, V> Combine(Series<K, V> left, Series<K, V> right, Func<double, double, double> operation)
        {
            var union = left.keys.Concat(right.keys).Distinct().ToList();
            if (left.IsOrdered && right.IsOrdered)
                union.Sort(Comparer<K>.Default);
            var newValues = new V[union.Count];
            var newPresent = new bool[union.Count];
            for (int i = 0; i < union.Count; i++)
            {
                if (left.TryGetValue(union[i], out V a) && right.TryGetValue(union[i], out V b))
                {
                    newValues[i] = FromDouble(operation(ToDouble(a), ToDouble(b)));
                    newPresent[i] = true;
                }
            }
            return new Series<K, V>(union.ToArray(), newValues, newPresent);
        }

        private static double ToDouble(V value)
        {
            if (typeof(V) != typeof(double))
                throw new NotSupportedException("Arithmetic is done on series of double only.");
            return (double)(object)value;
        }

        private static V FromDouble(double value) => (V)(object)value;
    }
}
