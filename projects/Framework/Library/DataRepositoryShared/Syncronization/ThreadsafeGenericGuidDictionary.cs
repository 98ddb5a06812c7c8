/*
 * Wraps a Guid-keyed dictionary so that every read and write runs inside a lock on one field,
 * letting several threads share it. Writes replace an existing key's value instead of throwing,
 * and missing keys give default(T) or are skipped. Methods that return several entries build a new
 * list or dictionary while the lock is held, so callers can enumerate the result without holding
 * the lock.
 */
using System.Collections.Generic;
using System;

namespace Library.DataRepositoryShared.Syncronization
{
    public class ThreadsafeGenericGuidDictionary<T>
    {
        private Dictionary<Guid, T> instanceOfDictionary = new Dictionary<Guid, T>();

        private string lockString = "Lock";

        /// <summary>
        /// Inserts or overwrites, so a second call with the same key replaces the earlier value
        /// instead of throwing as Dictionary.Add would.
        /// </summary>
        public void AddItem(Guid Key, T item)
        {
            lock (lockString)
            {
                if (instanceOfDictionary.ContainsKey(Key) == false)
                {
                    instanceOfDictionary.Add(Key, item);
                }
                else
                {
                    instanceOfDictionary[Key] = item;
                }
            }
        }

        public int Count
        {
            get
            {
                int retval = 0;
                lock (lockString)
                {
                    retval = instanceOfDictionary.Count;
                }
                return retval;
            }
        }

        public void RemoveItem(Guid Key)
        {
            lock (lockString)
            {
                if (instanceOfDictionary.ContainsKey(Key) == true)
                {
                    instanceOfDictionary.Remove(Key);
                }
            }
        }

        /// <summary>
        /// Keys that are not present are ignored, and the whole batch is removed under one lock, so
        /// other threads see either none or all of these removals.
        /// </summary>
        public void RemoveItems(List<Guid> items)
        {
            lock (lockString)
            {
                foreach (Guid item in items)
                {
                    if (instanceOfDictionary.ContainsKey(item) == true)
                    {
                        instanceOfDictionary.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// A missing key gives default(T), such as null or 0, which looks the same as a stored
        /// default value; call ContainsKey when the two must be told apart.
        /// </summary>
        public T GetItem(Guid Key)
        {
            T retval = default(T);
            lock (lockString)
            {
                if (instanceOfDictionary.ContainsKey(Key) == true)
                {
                    retval = instanceOfDictionary[Key];
                }
            }
            return retval;
        }

        /// <summary>
        /// Missing keys are skipped, so the result can be shorter than Keys and its positions need
        /// not line up. For keys {a, b, c} with only a and c stored, the result is [a's value, c's
        /// value], and a key listed twice yields its value twice.
        /// </summary>
        public List<T> GetItems(List<Guid> Keys)
        {
            List<T> retval = new List<T>();
            lock (lockString)
            {
                foreach (Guid guid in Keys)
                {
                    if (instanceOfDictionary.ContainsKey(guid) == true)
                    {
                        retval.Add(instanceOfDictionary[guid]);
                    }
                }
            }
            return retval;
        }

        public bool ContainsKey(Guid Key)
        {
            bool retval = false;
            lock (lockString)
            {
                retval = instanceOfDictionary.ContainsKey(Key);
            }
            return retval;
        }

        public List<T> GetList()
        {
            List<T> retval = new List<T>();
            lock (lockString)
            {
                retval.AddRange(instanceOfDictionary.Values);
            }
            return retval;
        }

        /// <summary>
        /// Copies each pair into a new dictionary, so changes to the returned dictionary do not
        /// touch this instance.
        /// </summary>
        public Dictionary<Guid, T> GetDictionary()
        {
            Dictionary<Guid, T> retval = new Dictionary<Guid, T>();
            lock (lockString)
            {
                foreach (var item in instanceOfDictionary)
                {
                    retval.Add(item.Key, item.Value);
                }
            }

            return retval;
        }

        /// <summary>
        /// Copying and clearing happen under one lock, so an item another thread adds lands either
        /// in the returned list or in the emptied dictionary, and is never lost between the two
        /// steps.
        /// </summary>
        public List<T> GetAndClearList()
        {
            List<T> retval = new List<T>();
            lock (lockString)
            {
                retval.AddRange(instanceOfDictionary.Values);
                instanceOfDictionary.Clear();
            }
            return retval;
        }

        /// <summary>
        /// Keeps the given dictionary itself, not a copy, so later changes made through the
        /// caller's reference alter these contents too.
        /// </summary>
        public void SetDictionary(Dictionary<Guid, T> Items)
        {
            lock (lockString)
            {
                instanceOfDictionary = Items;
            }
        }

        public void ClearDictionary()
        {
            lock (lockString)
            {
                instanceOfDictionary.Clear();
            }
        }

        public List<Guid> GetIndexes()
        {
            List<Guid> retval = new List<Guid>();
            lock (lockString)
            {
                retval.AddRange(instanceOfDictionary.Keys);
            }
            return retval;
        }
    }
}
