/*
 * A typed wrapper over RSReferenceCollectionBase that limits single adds, removes and lookups to T
 * items while storing them as IRSProxyItem. The base class holds the items and raises the change
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class RSReferenceCollection<T> : RSReferenceCollectionBase where T : IRSProxyItem
    {
        public RSReferenceCollection():base()
        {
        }

        public new void Add(T item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Adds each item through the base Add, so every item takes the normal collection-changed
        /// path.
        /// </summary>
        public void Add(RSReferenceCollection<T> items)
        {
            foreach (IRSProxyItem item in items)
            {
                base.Add(item);
            }
        }

        /// <summary>
        /// Calls the base InternalAdd for each item, so standard listeners get one Reset per
        /// accepted item instead of an Add.
        /// </summary>
        public void InternalAdd(RSReferenceCollection<T> items)
        {
            foreach (IRSProxyItem item in items)
            {
                base.InternalAdd(item);
            }
        }

        public new void Remove(T item)
        {
            base.Remove(item);
        }

        public new bool Contains(T item)
        {
            return base.Contains(item);
        }
    }
}
