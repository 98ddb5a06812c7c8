/*
 * Non-generic form of the Guid dictionary that stores values as object and guards each operation
 * with a lock on one field. Adding an existing key overwrites its value, and GetList returns a
 * copy of the values made under the lock.
 */
using System.Collections.Generic;
using System;

namespace Library.DataRepositoryShared.Syncronization
{
    [Obsolete]
    public class ThreadsafeGuidDictionary
    {
        private Dictionary<Guid, object> instanceOfDictionary = new Dictionary<Guid, object>();

        private string lockString = "Lock";

        /// <summary>
        /// Overwrites the value on a repeated key rather than throwing.
        /// </summary>
        public void AddItem(Guid Key, object item)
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
        /// Returns null for a missing key, the same result as a key stored with a null value.
        /// </summary>
        public object GetItem(Guid Key)
        {
            lock (lockString)
            {
                if (instanceOfDictionary.ContainsKey(Key) == true)
                {
                    return instanceOfDictionary[Key];
                }
                return null;
            }
        }
        
        public bool ContainsKey(Guid Key)
        {
            lock (lockString)
            {
                return instanceOfDictionary.ContainsKey(Key);
            }
        }

        public List<object> GetList()
        {
            lock (lockString)
            {
                List<object> retval = new List<object>();
                retval.AddRange(instanceOfDictionary.Values);
                return retval;
            }
        }

        public void ClearDictionary()
        {
            lock (lockString)
            {
                instanceOfDictionary.Clear();
            }
        }
    }
}
