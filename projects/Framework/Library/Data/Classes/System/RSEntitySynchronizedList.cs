using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Library.Data.Classes.System
{
    //Class the provide a queue of entities that may be persisted to the underlying datarepository
    public class RSEntitySynchronizedList
    {
        #region members
        //Queue for the Entities
        private Dictionary<Guid, EntityData> queue = new Dictionary<Guid, EntityData>();
        #endregion members

        #region public methods
        //Return all Entries
        [MethodImpl(MethodImplOptions.Synchronized)]
        public EntityData[] getAllEntries()
        {
            return queue.Values.ToArray<EntityData>();
        }

        //Add an  entry
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void addEntry( EntityData args)
        {
            if (this.queue.ContainsKey(args.Id))
            {
                // The entry is replaced only if the incoming LastUpdate is strictly newer. An
                // equal or older timestamp leaves the queued entity in place.
                if (queue[args.Id].LastUpdate < args.LastUpdate) //Its really much older
                {
                    this.queue[args.Id] = args;
                }
            }
            else
            {
                this.queue.Add(args.Id, args);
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
        public void RemoveEntries(IEnumerable<EntityData> savedEntities)
        {
            // Removal goes by Id only, so whatever version is queued under that Id is dropped. Ids
            // that are not queued are ignored.
            foreach (EntityData entry in savedEntities)
            {
                this.queue.Remove(entry.Id);
            }
        }
        #endregion public methods
    }
}
