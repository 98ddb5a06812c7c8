/*
 * An observable collection of proxy items that mirrors its changes onto a second event,
 * InternalCollectionChangedEvent, with one notification per added or removed item. Ordinary adds
 * and removes reach that event through the OnCollectionChanged override. InternalAdd and
 * InternalRemove go through PrimitiveAdd and PrimitiveRemove, send a Reset to standard listeners,
 * and then raise the internal event themselves. PropertyName labels the collection and is what
 * ToString returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Library.DataProxy.Collections;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class CollectionChangedEventArgs
    {
        public NotifyCollectionChangedAction Action { get; set; }
        public IRSProxyItem Item { get; set; }
    }

    public class RSReferenceCollectionBase:UniqueObservableCollection<IRSProxyItem>
    {
        public event InternalCollectionChanged InternalCollectionChangedEvent;

        public string PropertyName { get; set; }

        /// <summary>
        /// Only Add and Remove actions are forwarded. Reset, Replace and Move produce no internal
        /// event, so Refresh reaches standard listeners only.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            //Propogate event to sub architecture
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach(IRSProxyItem item in e.NewItems )
                {
                    OnInternalCollectionChanged(new CollectionChangedEventArgs() { Action = NotifyCollectionChangedAction.Add, Item = item });
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach(IRSProxyItem item in e.OldItems )
                {
                    OnInternalCollectionChanged(new CollectionChangedEventArgs() { Action = NotifyCollectionChangedAction.Remove, Item = item });
                }
            }
        }

        public void InternalAdd(IRSProxyItem item)
        {
            // Both notifications fire only when PrimitiveAdd returns true; a false result leaves
            // both events silent.
            if (PrimitiveAdd(item))
            {
                // The override ignores Reset, so the internal Add event raised next fires exactly
                // once rather than twice.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                OnInternalCollectionChanged(new CollectionChangedEventArgs() 
                    { Action = NotifyCollectionChangedAction.Add, Item = item });
            }
        }

        private void OnInternalCollectionChanged(CollectionChangedEventArgs e)
        {
            if (InternalCollectionChangedEvent != null)
                InternalCollectionChangedEvent(this, e);
        }

        public void InternalRemove(IRSProxyItem item)
        {
            // Works the same way as InternalAdd: only a true result from PrimitiveRemove sends the
            // Reset and the single internal Remove event.
            if (PrimitiveRemove(item))
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                OnInternalCollectionChanged(new CollectionChangedEventArgs() { Action = NotifyCollectionChangedAction.Remove, Item = item });
            }
        }

        public override string ToString()
        {
            return PropertyName;
        }

        public void Refresh()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
