/*
 * A set-like observable collection: items live in a HashSet that is created on the first add, so
 * nulls and duplicates are refused and enumeration order is the set's rather than insertion order.
 * Add, Remove and Clear change the set under a lock on the instance, then raise CollectionChanged
 * outside that lock. When BaseItem is set, the same event is also forwarded to its
 * RSManyReferenceCollection_Changed. PrimitiveAdd and PrimitiveRemove change contents without any
 * notification, and the index-based members throw NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Collections {
    /// <summary>
    /// Only ICollection&lt;T&gt; is implemented, not IList, so IndexOf, Insert, the indexer and the
    /// like below are plain public methods reachable only through this class.
    /// </summary>
    public class UniqueObservableCollection<T> : ICollection<T>, IEnumerable<T>, IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged {

        /// <summary>
        /// supporting hashset to insure uniqueness
        /// </summary>
        protected HashSet<T> _items = null;
        /// <summary>
        /// Internal handler for collection changes
        /// </summary>
        NotifyCollectionChangedEventHandler _collectionChangedEventHandler;
        PropertyChangedEventHandler _notifyPropertyChangedEventHandler;

        /// <summary>
        /// used by this type of collection
        /// </summary>
        public IRSProxyItem BaseItem {
            // When set, BaseItem receives every change notification raised by Add, Remove and
            // Clear, after the ordinary subscribers.
            get;
            set;
        }

        /// <summary>
        /// Added June 28th 2023 to make it possible to add the item to the collection, without making a server call where that might not be needed
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool PrimitiveAdd(T item) {
            // Remove, Clear, Contains, Count, CopyTo and enumeration lock on the same instance, so
            // their work on the set never interleaves.
            lock (this) {
                // A null is refused before the set exists, so a collection given only nulls keeps
                // _items null.
                if (item == null) {
                    return false;
                }
                // Uniqueness follows T's default equality comparer, and a false return is what
                // keeps Add from raising an event.
                if ((_items != null) && (_items.Contains(item))) {
                    return false;
                }
                if (_items == null) {
                    _items = new HashSet<T>();
                }
                _items.Add(item);
                return true;
            }
        }

        #region ICollection<T> Members

        public void Add(T item) {
            // The index is -1 because a set has no positions, so listeners cannot rely on an
            // index.
            if (PrimitiveAdd(item))
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, -1));
        }

        public void Clear() {
            lock (this) {
                if (_items != null) {
                    _items.Clear();
                }
            }
            // Reset is raised even when the collection was already empty or the set was never
            // created.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(T item) {
            lock (this) {
                if (_items == null) {
                    return false;
                }
                else {
                    return (_items.Contains(item));
                }
            }
        }

        public void CopyTo(T[] array, int arrayIndex) {
            lock (this) {
                if (_items != null) {
                    // The set's enumeration order is used. When the set was never created, the
                    // array is left untouched.
                    _items.CopyTo(array, arrayIndex);
                }
            }
        }

        public void CopyTo(Array array, int arrayIndex) {
        }

        public int Count {
            get {
                lock (this) {
                    // A collection that never received an item reports 0 without creating the set.
                    if (_items == null) {
                        return 0;
                    }
                    else {
                        return _items.Count;
                    }
                }
            }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// Added June 28th 2023 to make it possible to remove the item from the collection, without making a server call where that might not be needed
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool PrimitiveRemove(T item) {
            lock (this) {
                // The result tells Remove whether the item was present, so a Remove event fires
                // only for an actual removal.
                if ((_items != null) && (_items.Contains(item))) {
                    _items.Remove(item);
                    return true;
                }
                return false;
            }
        }


        public bool Remove(T item) {
            if (PrimitiveRemove(item)) {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, -1));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Local subscribers are notified first, then BaseItem, both on the thread that made the
        /// change.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            OnCollectionChanged(this, e);
            if (BaseItem != null) {
                BaseItem.RSManyReferenceCollection_Changed(this, e);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // The handler is null while nobody is subscribed, and raising then does nothing.
            if (_collectionChangedEventHandler != null)
                _collectionChangedEventHandler(sender, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged {
            add { _collectionChangedEventHandler += value; }
            remove { _collectionChangedEventHandler -= value; }
        }

        public event PropertyChangedEventHandler PropertyChanged {
            add { _notifyPropertyChangedEventHandler += value; }
            remove { _notifyPropertyChangedEventHandler -= value; }
        }



        #endregion

        #region IList<T> Members

        public int IndexOf(T item) {
            throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem.");
        }

        public void Insert(int index, T item) {
            throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem.");
        }

        public void RemoveAt(int index) {
            throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem.");
        }

        public T this[int index] {
            get {
                throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem.");
            }
            set {
                throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem.");
            }
        }

        #endregion

        #region IList Members

        public IEnumerator<T> GetEnumerator() {
            lock (this) {
                if (_items == null) {
                    return ((IEnumerable<T>)new List<T>()).GetEnumerator();
                }
                else {
                    // The enumerator works on a copy taken under the lock, so iteration holds no
                    // lock and does not fail when the set changes meanwhile.
                    var list = _items.ToList();
                    return ((IEnumerable<T>)list).GetEnumerator();
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            lock (this) {
                if (_items == null) {
                    return ((IEnumerable)new List<T>()).GetEnumerator();
                }
                else {
                    var list = _items.ToList();
                    return ((IEnumerable)list).GetEnumerator();
                }
            }
        }

        public bool IsFixedSize {
            get { throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem."); }
        }

        public bool IsSynchronized {
            get { throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem."); }
        }

        public object SyncRoot {
            get { throw new NotImplementedException("UniqueObservableCollection can not implement this, please use another method to solve the problem."); }
        }



        #endregion



    }
}
