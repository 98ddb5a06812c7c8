/*
 * Bundles new entities, new changes and the last change number, the shape ICache.SaveAndGetChanges
 * returns; both lists stay null until assigned.
 */
using System.Collections.Generic;
using DataRepositoryShared.Data;

namespace Library.Data.Classes.System
{
    public class CacheChanges
    {
 
        public List<RSEntity> NewEntities { get; set; }
            
        public List<ChangeData> NewChanges { get; set; }

        public long LastChangeNumber { get; set; }

        //Default Constructor
        public CacheChanges()
        {
 
        }
    }
}
