using System.Collections.Generic;
using Library.Data.Classes.System;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace Library.Data
{
    /// <summary>
    /// A cache of entities and definitions, plus a numbered change log.
    /// </summary>
    public interface ICache : IComponent
    {
        //Sets the datacache
        void SetDataCache( List<RSEntity> dataItems);

        //Sets the Definition cache
        void SetDefinitionCache( List<RSMetaEntity> definitionItems);

        //Getts all instandses values in the cachedatamodel - used to get all data
        List<RSEntity> GetDataCache();
 
        //Getts all instandses values in the cachedatamodel - used to get all definitions
        List<RSMetaEntity> GetDefinitionCache();

        //Updates the cache with new entities
        void AddDataItems(List<RSEntity> newItems);

        //Saving changes to the cache
        CacheChanges SaveAndGetChanges(List<object> changes, long changeNumber);

       //Returns the last CacheNumber
        long GetLastCacheNumber();
    }
}
