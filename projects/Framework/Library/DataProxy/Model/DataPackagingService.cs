using System;
using System.Collections.Generic;
using System.IO.Compression;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// Handles the packaging of entities and their dependents into data packages.
    /// </summary>
    public partial class DataPackagingService
    {
        private IReportModelCache reportModel;
        private IDataModel dataModel;
        private ILog log;

        // Compression settings loaded from Global settings (cached per instance)
        private dynamic compressionSettings;
        private bool compressionSettingsLoaded;

        private dynamic GetCompressionSettings()
        {
            if (!compressionSettingsLoaded)
            {
                // The loaded flag, not a null check, marks the lookup as done, so a null result is
                // cached too and the item is fetched at most once per instance.
                compressionSettings = dataModel.GetItem(new Guid("27489916-159b-48b6-b1f3-2be4be124d82"));
                compressionSettingsLoaded = true;
            }
            return compressionSettings;
        }

        #region Static cache to preserve package state across DataPackagingService instances
        
        // Static caches persist across DataPackagingService instances.
        private static Dictionary<Guid, DataPackage> cachedDataPackages = new Dictionary<Guid, DataPackage>();
        /// <summary>
        /// Both caches are static and not synchronized, so every instance shares them and
        /// ClearCachedPackages empties them for all instances at once.
        /// </summary>
        private static Dictionary<Guid, object> cachedPackageProxies = new Dictionary<Guid, object>();
        
        /// <summary>
        /// Clear all cached packages.
        /// </summary>
        public static void ClearCachedPackages()
        {
            cachedDataPackages.Clear();
            cachedPackageProxies.Clear();
        }
        
        #endregion

        private int packageSize = 7; // Number of entities to pack together

        public DataPackagingService(IReportModelCache reportModel, IDataModel dataModel, ILog log)
        {
            this.reportModel = reportModel;
            this.dataModel = dataModel;
            this.log = log;
            SubscribeToNewItems();
        }

        /// <summary>
        /// Subscribe to ModelItemAdded so new live entities are added to their packages.
        /// </summary>
        private void SubscribeToNewItems()
        {
            try
            {
                var env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
                // With no container or no registered messenger the service runs without live
                // updates; new items then reach packages only through direct calls to
                // TryAddLiveItemToPackages.
                if (env?.Container == null || !env.Container.IsRegistered<ALNEVIO.RSProduction.Framework.Infrastructure.IMessenger>()) return;
                var messenger = env.Container.Resolve<ALNEVIO.RSProduction.Framework.Infrastructure.IMessenger>();
                // The service registers itself as recipient, so each constructed instance receives
                // its own copy of every ModelItemAdded message.
                messenger.Register<ModelItemAdded>(this, OnModelItemAdded);
            }
            catch (Exception ex)
            {
                // Subscription failure is only logged so that construction still succeeds.
                log.Warning("DataPackagingService could not subscribe to ModelItemAdded: " + ex.Message, "SubscribeToNewItems");
            }
        }

        /// <summary>
        /// Handle ModelItemAdded message to pack new entities into data package blobs.
        /// </summary>
        private void OnModelItemAdded(ModelItemAdded message)
        {
            if (message?.Items == null) return;
            // The check runs once per message here and again per item in TryAddLiveItemToPackages,
            // which is public and can be called on its own.
            if (!ShouldUpdatePackageBlobs()) return;

            foreach (var item in message.Items)
            {
                // Each item is handled separately, so one failing item is logged and does not stop
                // the rest of the message.
                TryAddLiveItemToPackages(item);
            }
        }

        /// <summary>
        /// Try to add a newly created live item to its package blob.
        /// </summary>
        public void TryAddLiveItemToPackages(IRSProxyItem item)
        {
            if (!ShouldUpdatePackageBlobs()) return;
            if (item == null) return;
            
            try
            {
                AddNewItemToAffectedPackages(item);
            }
            catch (Exception ex)
            {
                // Exceptions are caught and logged rather than rethrown, so a packing failure
                // never propagates to the message sender or caller.
                log.Error("[DataPackagingService] Failed to pack new item. EntityTypeID=" + item.EntityTypeID + ", ID=" + item.ID, ex, "TryAddLiveItemToPackages");
            }
        }

        /// <summary>
        /// Find the loaded entity that the given change refers to.
        /// </summary>
        public IRSProxyItem FindLoadedCompressedItem(ChangeBase change)
        {
            return FindReportModelEntity(change);
        }
    }
}
