using System;
using System.Collections.Generic;
using Library.Data.Definition;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace Library.Data
{
    /// <summary>
    /// Reads and writes data and definitions for one backing store.
    /// </summary>
    public interface IDataManager : IComponent
    {
        #region Interface functions
        //Functions called from LocalSyncronizer
        List<BaseData> GetAllDataItems();

        //Used for Initialize to get all dataitems of all types
        List<BaseData> GetAllDataItemsOfEntityType(List<Guid> entityTypeIDs, List<Guid> valueFieldDefinitionIDs, List<Guid> baseReferenceFieldDefinitionIDs, List<Guid> remoteReferenceFieldDefinitionIDs);

        //Returns all items since last change
        List<BaseData> GetChangedDataItems(List<RSEntity> ExistingModel);

        //Readonly Model
        bool ReadOnlyDataManager();

  
        //Saving data
        List<Guid> SaveDataItems(List<BaseData> Data);

        //Saving definitions
        List<Guid> SaveDefinitionItems(List<BaseDefinition> Definitions);

        //Get all definitions
        List<BaseDefinition> GetDefinitions();

        #endregion
    }
}
