using System.Collections.Generic;
using ChangeBase = DataRepositoryShared.Syncronization.ChangeBase;

namespace Library.DataRepositoryShared.Syncronization
{
    /// <summary>
    /// A list of changes whose reads and writes all happen under one lock, so many threads can
    /// share it; readers get copies.
    /// </summary>
    public class ThreadsafeChangeBaseList
    {
        private readonly List<ChangeBase> instanceOfList = new List<ChangeBase>();

        public int Count
        {
            get { lock (instanceOfList) return instanceOfList.Count; }
        }

        public void AddItem(ChangeBase item)
        {
            lock (instanceOfList)
                instanceOfList.Add(item);
        }

        public void AddItems(IEnumerable<ChangeBase> items)
        {
            if (items == null)
                return;
            lock (instanceOfList)
                instanceOfList.AddRange(items);
        }

        public void RemoveItem(ChangeBase item)
        {
            lock (instanceOfList)
                instanceOfList.Remove(item);
        }

        public List<ChangeBase> GetList()
        {
            lock (instanceOfList)
                return new List<ChangeBase>(instanceOfList);
        }

        /// <summary>
        /// Takes every change out of the list at once.
        /// </summary>
        public List<ChangeBase> GetAndClearList()
        {
            lock (instanceOfList)
            {
                var list = new List<ChangeBase>(instanceOfList);
                instanceOfList.Clear();
                return list;
            }
        }
    }
}
