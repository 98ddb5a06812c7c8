/*
 * Wraps a List<object> so that each read and write runs inside a lock, and returns copies to
 * callers rather than the backing list. Count is refreshed under the lock after every change and
 * is read without locking.
 */
using System.Collections.Generic;
using System.Linq;

namespace Library.DataRepositoryShared.Syncronization {
    [System.Obsolete]
    public class ThreadsafeList {
        

        private List<object> InstanceOfList = new List<object>();
        /// <summary>
        /// String literals are interned, so every ThreadsafeList shares this one lock object, and
        /// calls on separate lists wait on each other.
        /// </summary>
        private string LockVariable = "Lock";
        public int Count { get; private set; }

        /// <summary>
        /// Keeps the given list object itself as the backing list, not a copy, and sets Count from
        /// its size at this moment.
        /// </summary>
        public void SetList(List<object> newList) {
            lock(LockVariable) {
                this.InstanceOfList = newList;
                Count = InstanceOfList.Count;
            }
        }

        public List<object> GetList() {
            List<object> tempList = new List<object>();
            lock (LockVariable) {
                tempList.AddRange(InstanceOfList);
                
            }
            return tempList;
        }

        /// <summary>
        /// Copying and clearing under one lock means no item added by another thread can fall
        /// between the two steps and be lost.
        /// </summary>
        public List<object> GetAndClearList() {
            List<object> tempList = new List<object>();
            lock (LockVariable) {
                tempList.AddRange(this.InstanceOfList);
                this.InstanceOfList.Clear();
                Count = InstanceOfList.Count;
            }
            return tempList;
        }

        public void ClearList() {
            lock (LockVariable) {
                InstanceOfList.Clear();
                Count = InstanceOfList.Count;
            }
        }

        public void AddItem(object Item) {
            lock (LockVariable) {
                InstanceOfList.Add(Item);
                Count = InstanceOfList.Count;
            }
        }

        public void AddItems(List<object> Items) {
            lock (LockVariable) {
                InstanceOfList.AddRange(Items);
                Count = InstanceOfList.Count;
            }
        }

        /// <summary>
        /// List.Remove drops only the first equal item and does nothing if none matches; Count is
        /// updated either way.
        /// </summary>
        public void RemoveItem(object Item) {
            lock (LockVariable) {
                InstanceOfList.Remove(Item);
                Count = InstanceOfList.Count;
            }
        }

        public bool ContainsItem(object Item) {
            bool result = false;

            lock (LockVariable) {
                result = InstanceOfList.Contains(Item);
            }

            return result;
        }

        /// <summary>
        /// Removes every occurrence of each item found in Items.
        /// </summary>
        public void RemoveItems(List<object> Items) {
            lock (LockVariable) {
                InstanceOfList.RemoveAll(x => Items.Contains(x));
                Count = InstanceOfList.Count;
            }

        }

        public void Insert(int position, object item) { 
            lock (LockVariable) {
                InstanceOfList.Insert(position, item);
                Count = InstanceOfList.Count;
            }
        }

        /// <summary>
        /// List.GetRange takes a start and a count, so end is a number of items: GetRange(2, 3)
        /// returns the items at 2, 3 and 4 as a new list, and throws if they run past the end.
        /// </summary>
        public List<object> GetRange(int start, int end) {
            List<object> result = new List<object>();

            lock (LockVariable) {
                result = InstanceOfList.GetRange(start,end);
            }

            return result;
        }

        /// <summary>
        /// Take and Skip return copies made under the lock, so callers can enumerate them while
        /// other threads keep adding or removing.
        /// </summary>
        public IEnumerable<object> Take(int amount) {

            IEnumerable<object> result;

            lock (LockVariable) {
                // ToList runs the deferred Take inside the lock; an amount above Count returns
                // every item.
                result = InstanceOfList.Take(amount).ToList();
            }

            return result;
        }

        public IEnumerable<object> Skip(int amount) {

            IEnumerable<object> result;

            lock (LockVariable) {
                result = InstanceOfList.Skip(amount).ToList();
            }

            return result;
        }
    }
}
