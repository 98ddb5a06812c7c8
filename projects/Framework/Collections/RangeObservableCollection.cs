/*
 * Holds an observable list that can mute its collection-changed events during bulk changes and
 * then raise one Reset event instead of one Add event per item. A single flag, checked in the
 * overridden OnCollectionChanged, decides whether events reach subscribers; AddRange sets it,
 * inserts, clears it and raises Reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace ALNEVIO.RSProduction.Framework.Collections
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// This is one flag, not a counter: suspending twice and resuming once turns events back
        /// on.
        /// </summary>
        private bool _suspendCollectionChangeNotification;

        public RangeObservableCollection()
            : base()
        {
            _suspendCollectionChangeNotification = false;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suspendCollectionChangeNotification)
            {
                base.OnCollectionChanged(e);
            }
        }

        public void SuspendCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = true;
        }

        public void ResumeCollectionChangeNotification()
        {
            _suspendCollectionChangeNotification = false;
        }

        /// <summary>
        /// This goes through OnCollectionChanged, so it is dropped while notifications are
        /// suspended; call it after ResumeCollectionChangeNotification.
        /// </summary>
        public void DoCollectionChangeNotification()
        {
            // Call one time for all updates.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items)
        {
            this.SuspendCollectionChangeNotification();
            try
            {
                foreach (var i in items)
                {
                    this.InsertItem(Count, i);
                }
            }
            finally
            {
                // This runs even if enumerating items throws, so events are turned back on and
                // subscribers still get a Reset for items inserted so far.
                this.ResumeCollectionChangeNotification();
                var arg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                this.OnCollectionChanged(arg);
            }
        }
    }
}
