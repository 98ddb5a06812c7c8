/*
 * Finishes the pre-initialization load once the store reports it complete. On success it injects
 * method definitions, builds the type cache from the entity definitions, and creates and
 * initializes proxy instances from the pending entity list. It then updates their references and
 * passes the items, plus any captured exception, to LoadCallback. Finally it clears the list and
 * resets PreInitIsActive. Timestamps go onto the environment's current statistics item throughout.
 * On error it logs and restarts the application.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Library.Logic;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
	public partial class DataManager
	{
        private void _store_PreInitLoadCompleteEvent(object sender, PreInitLoadCompleteEventArgs e)
        {
            if (e.Error == null)
            {
                SendAndLogInformationMessage("Pre init load finished");

                // The statistics item is dynamic, so the timestamp properties set on it are
                // resolved only at run time.
                dynamic user = _container.Resolve<IEnvironment>().Statistics.CurrentItem;
                user.PreInitFinished = RSDateTime.Now;

                DateTime start1 = RSDateTime.Now;
                InjectMethodDefinitions();
                _log.Debug($"InjectMethodDefinitions {RSDateTime.Now-start1}", "_store_PreInitLoadCompleteEvent");

                user.BuildTypeCacheStarted = RSDateTime.Now;
                _typeBuilder.BuildTypeCache(_entityDefinitions.Values.ToList());
                user.BuildTypeCacheFinished = RSDateTime.Now;

                _log.Debug($"BuildTypeCache {user.BuildTypeCacheFinished - user.BuildTypeCacheStarted}", "_store_PreInitLoadCompleteEvent");

                SendAndLogInformationMessage("Types built");

                // Starts empty so that if CreateProxyInstances throws, the reference loop does
                // nothing and LoadCallback gets an empty sequence; if only initialization throws,
                // the created items are still processed.
                IEnumerable<IRSProxyItem> proxyItems = new List<IRSProxyItem>();
                Exception preInitFinishedEx = null;
                try
                {
                    start1 = RSDateTime.Now;
                    proxyItems = CreateProxyInstances(entityList.GetList());
                    _log.Debug($"CreateProxyInstances {RSDateTime.Now - start1}", "_store_PreInitLoadCompleteEvent");

                    user.InitProxyInstancesStarted = RSDateTime.Now;
                    InitializePreInitProxyInstances(proxyItems, entityList.GetList());
                    user.InitProxyInstancesFinished = RSDateTime.Now;
                    _log.Debug($"InitializePreInitProxyInstances {user.InitProxyInstancesFinished - user.InitProxyInstancesStarted}", "_store_PreInitLoadCompleteEvent");
                }
                catch (Exception ex)
                {
                    // Captured rather than rethrown, so reference updates, LoadCallback, list
                    // clearing and the flag reset still run.
                    preInitFinishedEx = ex;
                }

                start1 = RSDateTime.Now;
                foreach (var proxyItem in proxyItems)
                {
                    // The third argument is inverted: when the event asks to initialize many
                    // references, false is passed.
                    UpdateReferences(proxyItem, true, !e.InitializeManyReferences);
                }
                _log.Debug($"UpdateReferences {RSDateTime.Now - start1}", "_store_PreInitLoadCompleteEvent");

                LoadCallback(proxyItems, preInitFinishedEx);

                entityList.ClearList();
                PreInitIsActive = false;

                user.PostInitStarted = RSDateTime.Now;
            }
            else
            {
                _log.SevereUnhandledException("Error in datamanager PreInit. Restarting application", e.Error, "_store_PreInitLoadCompleteEvent");
                // PreInitIsActive and the entity list are left untouched on this path.
                _container.Resolve<IRSProductionApplication>().RestartApplication(false, 10, false, "", "", "", "", "");
            }
        }
    }
}
