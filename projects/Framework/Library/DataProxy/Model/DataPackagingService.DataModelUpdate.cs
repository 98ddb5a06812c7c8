/*
 * Applies a change to an entity found in the data model, then removes it from the report model or
 * re-adds it there, depending on the change's snapshot.
 */
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        #region Data model entity updates

        private void UpdateDataModelEntity(ChangeBase change)
        {
            // Compressed production data goes wholly through UpdateLiveProductionData and skips
            // the lookup below.
            if (change.EntityTypeID == RSEntityTypes.RSCompressedProductionData)
            {
                UpdateLiveProductionData(change);
                return;
            }

            var existing = FindDataModelEntity(change);
            if (existing == null)
                return;

            string snapshot;
            bool removeFromModel;
            CompressedEntityChange.TryGetSnapshot(change, out snapshot, out removeFromModel);
            ApplySnapshotToModelItem(existing, change);

            if (removeFromModel)
                reportModel.RemoveItem(existing);
            else
                reportModel.AddItem(existing, true, false);
        }

        #endregion
    }
}
