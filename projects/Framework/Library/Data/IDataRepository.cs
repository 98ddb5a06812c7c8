using System;
using System.Collections.Generic;
using Library.Data.Classes.Data;
using Library.Data.Classes.System;
using Library.Data.Definition;
using DataRepositoryShared.Syncronization;
using DataRepositoryShared.Data;

namespace Library.Data
{
    /// <summary>
    /// The top-level repository that ties the system manager, components and the data store
    /// together.
    /// </summary>
    public interface IDataRepository
    {
        //Initializes the component with settings and parent Systemmanager
        void InitializeDataRepository(ISystemManager SystemManager, List<IComponent> Components, long InstallationID);
          
        //Loads all definitions
        List<RSMetaEntity> LoadDefinition();

        //Loads all definitions
        List<BaseDefinition> GetAllDefinitions();
       
        //Loads data sql - default is all
        InitialLoadItem Load(int skipNumber);

        //Load all modeldata of a type
        List<RSEntity> LoadEntityType(Guid entityTypeID);

        //Updating data with remote Models
        SyncDataItem SyncData(Guid ServerModelGuid, long LastChangeNumber, List<RSEntity> newItems, List<ChangeData> changes);

        //Authenticating an user
        Guid AuthenticateUser(string userName, string password);

        //Returns the installation ID
        long GetInstallationID();

        //Cloning a datarepository
        IDataRepository Clone();

        //Resets all data in this component for a fresh start
        bool ResetInstallation();

        //Holds the datastore that contains the whole datamodel
        IDataStore DataStore { get; set; }
    }
}
