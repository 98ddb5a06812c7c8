/*
 * Contract for a synchronizing data store. It holds entities and their definitions, queues
 * outgoing changes and reports its state through a set of events. A caller hands StartConnection
 * an ILocalStorage along with the client, installation and server address. Changes enter through
 * AddNewChangeDataItem, and their outcome comes back as saved or failed change Guids. Pending and
 * error counts, connection status and the current model ids can be read at any time.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;

namespace DataRepositoryShared.Syncronization
{
    public interface IDataStore
    {
        event ChangeRecieved ChangeRecievedEvent;

        event ChangeMergedInModel ChangeMergedInModelEvent;

        event SettingsChanged SettingsChangedEvent;

        event Connected ConnectedEvent;

        event ConnectionLost ConnectionLostEvent;

        event DefinitionModelReset DefinitionModelResetEvent;

        event DataModelReset DataModelResetEvent;

        event ServerTimeUpdate ServerTimeUpdateEvent;

        event PostInitLoadComplete PostInitLoadCompleteEvent;

        event PreInitLoadComplete PreInitLoadCompleteEvent;

        event EntityPackageRecieved EntityPackageRecievedEvent;

        event ServerVersionChanged ServerVersionChangedEvent;

        void AddNewChangeDataItem(ChangeBase change);

        List<RSMetaEntity> GetCurrentDefinitions();

        void GetCurrentModel(Guid ModuleID);

        void Initialize(long InstallationID);

        void ChangeMergedInModel(Guid ChangeID);

        /// <summary>
        /// Besides the ids, server address and storage, the defaults are an update sleep time of
        /// 10000, a send-changes sleep time of 2000, TCP off, no data source id and both local
        /// flags off.
        /// </summary>
        void StartConnection(Guid ClientID, long InstallationID, string ServerURL, ILocalStorage storage, int UpdateSleepTime = 10000, bool useTCP = false, int SendChangesSleepTime = 2000, long? dataSourceID = null, bool localOnly = false, bool masterLocalModel = false);

        void SetCurrentDefinitions(List<RSMetaEntity> MetaEntities);

        void SetCurrentModel(List<RSEntity> Entities);
         
        Guid AuthenticateUser(string UserName, string Password);


        Guid? GetCurrentEntityModelID();

        Guid? GetCurrentDefinitionModelID();

        SyncronizationSettings CurrentSettings { get; set; }

        /// <summary>
        /// Entities and definitions are exposed as Guid-keyed thread-safe dictionaries;
        /// DeletedItems maps ids to DateTime values.
        /// </summary>
        Library.DataRepositoryShared.Syncronization.ThreadsafeGenericGuidDictionary<RSEntity> Entities { get; set; }
		Library.DataRepositoryShared.Syncronization.ThreadsafeGenericGuidDictionary<RSMetaEntity> Definitions { get; set; }

        void Disconnect();

        /// <summary>
        /// Saved and failed changes are reported as lists of change Guids, and a failure carries
        /// one message for the whole list.
        /// </summary>
        void ReportSavedChanges(List<Guid> ChangeGuids);

        void ReportSaveChangesFailed(List<Guid> ChangeGuids, string Message);

        List<ChangeBase> GetCurrentChanges();

        long InstallationID { get; set; }

        long NumberOfPendingChanges { get; set; }
        long NumberOfErrorChanges { get; set; }

		Guid ID { get; }
		bool ConnectionActive { get; }

		string GetVersion();
		bool InitializeOnPreInit { get; set; }
		bool IsMainHub { get; set; }
		bool SSLEnabled { get; set; }


		Library.DataRepositoryShared.Syncronization.ThreadsafeGenericGuidDictionary<DateTime> DeletedItems { get; set; }
	}
}
