/*
 * Caches one value per key for a fixed time span and fetches it through the supplied query when
 * the entry is missing or older than the timeout. Both public reads take one lock, check
 * freshness, refresh if needed and read the entry, so the query runs while the lock is held and
 * other readers wait for it.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Collections
{
    public class ThreadSafeTimeCache<K, V> where V : class
    {
        private class ValuePair<T2> where T2 : class
        {
            public ValuePair(T2 value)
            {
                this.Value = value;
            }


            public T2 Value { get; set; }
            public DateTime LastUpdate { get; set; } = DateTime.MinValue;
        }

        private Dictionary<K, ValuePair<V>> _cache = new Dictionary<K, ValuePair<V>>();
        private Func<K, V> _updateQuery;
        readonly object synclock = new object();
        DateTime _lastCacheUpdate = DateTime.MinValue;
        private TimeSpan _timeout = new TimeSpan(0, 0, 10);

        public ThreadSafeTimeCache(TimeSpan timeout, Func<K, V> updateQuery)
        {
            _timeout = timeout;
            _updateQuery = updateQuery;
        }

        public bool HasValue(K key)
        {
            lock (synclock)
            {
                if (!IsStillFresh(key)) UpdateCache(key);

                return _cache[key].Value != null;
            }
        }

        public V GetValue(K key)
        {
            lock (synclock)
            {
                if (!IsStillFresh(key)) UpdateCache(key);

                return _cache[key].Value;
            }
        }

        private void UpdateCache(K key)
        {
            V value = default(V);
            // If the query throws, the exception is swallowed and value stays null; that null is
            // stored with a fresh timestamp, so HasValue returns false and GetValue returns null
            // until the timeout passes.
            try
            {
                value = _updateQuery.Invoke(key);
            }
            catch (Exception)
            {
            }

            //Set Value
            if (!_cache.ContainsKey(key))
            {
                _cache.Add(key, new ValuePair<V>(value));
            }
            else
            {
                _cache[key] = new ValuePair<V>(value);
            }
            _cache[key].LastUpdate = DateTime.Now;

        }

        /// <summary>
        /// A key seen for the first time is always stale, because it is inserted here with
        /// LastUpdate still at DateTime.MinValue.
        /// </summary>
        private bool IsStillFresh(K key)
        {
            if (!_cache.ContainsKey(key))
            {
                _cache.Add(key, new ValuePair<V>(null));
            }


            // With a 10 second timeout, a value fetched at time t is served from cache up to just
            // before t+10s and fetched again at t+10s.
            return DateTime.Now - _cache[key].LastUpdate < _timeout;
        }
    }
}
