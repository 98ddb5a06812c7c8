using System.Collections.Generic;

namespace Library.DataRepositoryShared.Syncronization
{
    /// <summary>
    /// A dictionary of any key type whose reads and writes all happen under one lock, so many
    /// threads can share it; the keyed form of ThreadsafeGenericGuidDictionary.
    /// </summary>
    public class ThreadsafeGenericDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> instanceOfDictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Adds the item, or overwrites the value already stored under the key.
        /// </summary>
        public void AddItem(TKey key, TValue item)
        {
            lock (instanceOfDictionary)
            {
                instanceOfDictionary[key] = item;
            }
        }

        /// <summary>
        /// Returns default(TValue) when the key is absent.
        /// </summary>
        public TValue GetItem(TKey key)
        {
            lock (instanceOfDictionary)
            {
                TValue value;
                return instanceOfDictionary.TryGetValue(key, out value) ? value : default(TValue);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (instanceOfDictionary)
            {
                return instanceOfDictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void RemoveItem(TKey key)
        {
            lock (instanceOfDictionary)
            {
                instanceOfDictionary.Remove(key);
            }
        }

        public void ClearDictionary()
        {
            lock (instanceOfDictionary)
            {
                instanceOfDictionary.Clear();
            }
        }
    }
}
