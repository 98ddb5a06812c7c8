/*
 * Keeps a list behind a lock so several threads can add, remove and read items. Snapshot methods
 * return new lists copied while the lock is held. Count is a cached copy of the list's size, set
 * inside the lock after each change made through this class, so reading it takes no lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace Library.DataRepositoryShared.Syncronization
{
    public class ThreadsafeGenericList<T>
    {
        public int Count { get; private set; }

        private List<T> InstanceOfList = new List<T>();

        private string LockVariable = "Lock";

        public void SetList(List<T> newList)
        {
            lock (LockVariable)
            {
                InstanceOfList = newList;
                Count = InstanceOfList.Count;
            }
        }
        public List<T> GetList()
        {
            lock (LockVariable)
            {
                List<T> retval = new List<T>();
                retval.AddRange(InstanceOfList);
                return retval;
            }
        }

        public List<T> GetAndClearList()
        {
            lock (LockVariable)
            {
                List<T> retval = new List<T>();
                retval.AddRange(InstanceOfList);
                InstanceOfList.Clear();
                Count = InstanceOfList.Count;
                return retval;
            }
        }

        public void ClearList()
        {
            lock (LockVariable)
            {
                InstanceOfList.Clear();
                Count = InstanceOfList.Count;
            }
        }
        
        public void AddItem(T Item)
        {
            lock (LockVariable)
            {
                InstanceOfList.Add(Item);
                Count = InstanceOfList.Count;
            }
        }

        public void AddItems(List<T> Items)
        {
            lock (LockVariable)
            {
                InstanceOfList.AddRange(Items);
                Count = InstanceOfList.Count;
            }
        }

        /// <summary>
        /// Removes only the first element equal to Item, whereas RemoveItems removes every match.
        /// </summary>
        public void RemoveItem(T Item)
        {
            lock (LockVariable)
            {
                InstanceOfList.Remove(Item);
                Count = InstanceOfList.Count;
            }
        }

        public bool ContainsItem(T Item)
        {
            bool retval = false;
            lock (LockVariable)
            {
                retval = InstanceOfList.Contains(Item);
            }
            return retval;
        }

        /// <summary>
        /// Removes all occurrences of every element found in Items. Each element is checked against
        /// the whole Items list, so the cost grows with the size of both lists.
        /// </summary>
        public void RemoveItems(List<T> Items)
        {
            lock (LockVariable)
            {
                InstanceOfList.RemoveAll(x => Items.Contains(x));
                Count = InstanceOfList.Count;
            }
        }

        public void Insert(int position, T item)
        {
            lock (LockVariable)
            {
                InstanceOfList.Insert(position, item);
                Count = InstanceOfList.Count;
            }
        }

        /// <summary>
        /// The second argument is passed to List.GetRange as a count, not an end index. GetRange(2,
        /// 3) returns the elements at 2, 3 and 4, and a range past the end throws
        /// ArgumentException.
        /// </summary>
        public List<T> GetRange(int start, int end)
        {
            List<T> retval = new List<T>();
            lock(LockVariable)
            {
                retval = InstanceOfList.GetRange(start, end);
            }
            return retval;
        }

        /// <summary>
        /// Reads the head and removes it in one locked step; Remove finds that same element because
        /// it is the first equal one. An empty list gives default(T), and a null result leaves the
        /// list unchanged.
        /// </summary>
        public T GetAndRemoveFirstItem()
        {
            T retval;
            lock (LockVariable)
            {
                retval = InstanceOfList.FirstOrDefault();
                if (retval != null)
                {
                    InstanceOfList.Remove(retval);
                }
                Count = InstanceOfList.Count;
            }
            return retval;
        }

        /// <summary>
        /// ToList copies the items before the lock is released. Returning Take's lazy sequence
        /// would enumerate the list later, outside the lock.
        /// </summary>
        public IEnumerable<T> Take(int amount)
        {
            IEnumerable<T> retval;
            lock (LockVariable)
            {
                retval = InstanceOfList.Take(amount).ToList();
            }
            return retval;
        }

        /// <summary>
        /// Materialized inside the lock for the same reason as Take.
        /// </summary>
        public IEnumerable<T> Skip(int amount)
        {
            IEnumerable<T> retval;
            lock (LockVariable)
            {
                retval = InstanceOfList.Skip(amount).ToList();
            }
            return retval;
        }
    }
}
