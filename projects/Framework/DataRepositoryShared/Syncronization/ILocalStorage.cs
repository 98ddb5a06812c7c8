/*
 * Persistence contract for sync settings, unsent changes, entities and definitions. New and
 * changed entities are saved separately, and each model has its own clear call. The read-only
 * variant adds a DaysToCompensate value.
 */
using System.Collections.Generic;
using DataRepositoryShared.Data;

namespace DataRepositoryShared.Syncronization {
    public interface ILocalStorage {
        SyncronizationSettings LoadSettings();

        void SaveSettings(SyncronizationSettings Settings);

        void SaveNotSentChanges(List<ChangeBase> Changes);

        List<ChangeBase> LoadNotSaveChanges() ;

        List<RSEntity> LoadEntities();

        List<RSMetaEntity> LoadDefinitions();

        void SaveNewEntities(List<RSEntity> Entities);

        void SaveChangedEntities(List<RSEntity> Entities);

        void SaveDefinitions(List<RSMetaEntity> Definitions);

        void Remove(object DataItem);

        void ClearDefinitionModel();

        void ClearDataModel();
    }

    public interface IReadOnlyLocalStorage:ILocalStorage {
        double DaysToCompensate { get; }
    }
}
