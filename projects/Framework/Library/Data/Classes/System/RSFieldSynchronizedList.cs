using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;


namespace Library.Data.Classes.System
{
    //Class the provide a queue of entities that may be persisted to the underlying datarepository
    public class RSFieldSynchronizedList
    {
        #region members
        //Dictionary for the queued fields identified by the combination of Entity-id and FieldDefintion id
        private Dictionary<Tuple<Guid, Guid>, FieldData> queue = new Dictionary<Tuple<Guid, Guid>, FieldData>();
        #endregion members

        #region public methods

        //Return all Entries
        [MethodImpl(MethodImplOptions.Synchronized)]
        public FieldData[] getAllEntries()
        {
            return queue.Values.ToArray<FieldData>();
        }

        //Return numberOfEntries
        [MethodImpl(MethodImplOptions.Synchronized)]
        public FieldData[] getNumberOfEntries(int number)
        {
            // If fewer than number entries are queued, all of them are returned. Otherwise the
            // first number are returned, in dictionary enumeration order, so the choice is not
            // guaranteed by insertion time.
            if (queue.Count < number)
            {
                return queue.Values.ToArray<FieldData>();
            }
            else
            {
                // A negative number makes GetRange throw ArgumentOutOfRangeException.
                return queue.Values.ToList<FieldData>().GetRange(0, number).ToArray<FieldData>();
            }
        }

        //Remove an entry
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void removeEntry(FieldData entry)
        {
            //Create query key
            Tuple<Guid, Guid> key = Tuple.Create<Guid, Guid>(entry.EntityId, entry.FieldDefinitionId);

            if (this.queue.ContainsKey(key))
            {
                // The entry is removed only if it is the same instance that was queued. A newer
                // value queued since the read stays in the queue for the next save.
                if (this.queue[key] == entry)
                {
                    this.queue.Remove(key);
                }
            }
        }

        //Add an entry - 
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Guid? addEntry(FieldData args)
        {
            //Create query key
            Tuple<Guid, Guid> key = Tuple.Create<Guid, Guid>(args.EntityId, args.FieldDefinitionId);

            // A newer value for the same pair replaces the old one, and the old ChangeGuid is
            // returned so the caller can account for the superseded change.
            if (this.queue.ContainsKey(key))
            {
                var old = this.queue[key];
                this.queue[key] = args;

                //Return the former queued change id
                return old.ChangeGuid;
            }
            else
            {
                // A null return means there was no earlier pending value.
                this.queue.Add(key, args);

                //Null indicates that the item wasn't in the queue
                return null;
            }
        }

        //Return true if there is any elements in the queue
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool hasElements()
        {
            if (this.queue.Count > 0)
            {
                return true;
            }

            return false; 
        }

        //Return numbers of elements in Queue
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int Count()
        {
            return this.queue.Count;
        }


        //Remove savedFields
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveEntries(IEnumerable<FieldData> savedFields)
        {
            foreach (FieldData entry in savedFields)
            {
                //Create query key
                Tuple<Guid, Guid> key = Tuple.Create<Guid, Guid>(entry.EntityId, entry.FieldDefinitionId);

                if (this.queue.ContainsKey(key))
                {
                    // The same reference check applies here, so values queued during a save are
                    // not lost.
                    if (this.queue[key] == entry)
                    {
                        this.queue.Remove(key);
                    }
                }
            }
        }
        #endregion public methods
    }
}
