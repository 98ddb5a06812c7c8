/*
 * Handles the store's post-init load completion for DataManager. On success it stamps the
 * post-init finish time and records a startup statistics item for the current user, disabling that
 * user's older items beyond the newest 50. It then finishes framework initialization if that did
 * not happen at pre-init, and raises an application-opened event on a background task. Statistics
 * failures are only logged and do not block startup. On a load error it logs the failure and asks
 * the application to restart.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;


namespace ALNEVIO.RSProduction.Framework.Infrastructure {
	public partial class DataManager : IDataManager {

		void _store_PostInitLoadCompleteEvent(object sender, PostInitLoadCompleteEventArgs e) {
			if (e.Error == null) {
				dynamic statistics = _container.Resolve<IEnvironment>().Statistics.CurrentItem;
				statistics.PostInitFinished = RSDateTime.Now;
				// Whole seconds from login start to post-init finish, truncated by the cast: a
				// login at 10:00:00 finishing at 10:00:42.7 gives 42. It is computed outside the
				// try so the background event still gets it if saving statistics fails.
				var totalStartupDuration = (int)(statistics.PostInitFinished - statistics.LoginStarted).TotalSeconds;
				
				try
				{
					Guid data_StartupStatisticsDataType = new Guid("B40E4D6D-038A-4F42-A5AF-3B3B917D4885");
					// Only items whose User matches the current user are considered, so each
					// user's history is trimmed independently.
					var latestStatisticsUserItems = _environment.Model.GetItems(data_StartupStatisticsDataType, true).Where(x => ((dynamic)x).User == _environment.CurrentUser);
					var itemsToKeep = latestStatisticsUserItems.OrderByDescending(x => ((dynamic)x).LoginStarted).Take(50);
                    // Except subtracts the 50 newest by LoginStarted, so with 53 items the 3
                    // oldest are disabled and saved one by one; the deferred queries are evaluated
                    // here.
                    foreach (var item in latestStatisticsUserItems.Except(itemsToKeep))
					{
						item.Disabled = true;
						_environment.Model.Save(item);
					}

					var newStatisticsItem = (dynamic)_environment.Model.CreateNew(data_StartupStatisticsDataType);
					// A null result means the statistics data type could not be created, which is
					// logged below instead of throwing.
					if (newStatisticsItem != null)
					{ 
						newStatisticsItem.User = _environment.CurrentUser;
						newStatisticsItem.LoginStarted = statistics.LoginStarted;
						newStatisticsItem.LoginFinished = statistics.LoginFinished;
						newStatisticsItem.PreInitStarted = statistics.PreInitStarted;
						newStatisticsItem.PreInitFinished = statistics.PreInitFinished;
						newStatisticsItem.PostInitStarted = statistics.PostInitStarted;
						newStatisticsItem.PostInitFinished = statistics.PostInitFinished;
						newStatisticsItem.LoadDefinitionsStarted = statistics.LoadDefinitionsStarted;
						newStatisticsItem.LoadDefinitionsFinished = statistics.LoadDefinitionsFinished;
						newStatisticsItem.PreInitPackageCount = statistics.PreInitPackageCount;
						newStatisticsItem.PostInitPackageCount = statistics.PostInitPackageCount;
						newStatisticsItem.InitProxyInstancesStarted = statistics.InitProxyInstancesStarted;
						newStatisticsItem.InitProxyInstancesFinished = statistics.InitProxyInstancesFinished;
						newStatisticsItem.BuildTypeCacheStarted = statistics.BuildTypeCacheStarted;
						newStatisticsItem.BuildTypeCacheFinished = statistics.BuildTypeCacheFinished;
						// Client and SyncClientID are set only when the item's type defines them.
						if (TypeHelper.PropertyExist(newStatisticsItem, "Client"))
							newStatisticsItem.Client = _environment.Terminal;
						if (TypeHelper.PropertyExist(newStatisticsItem, "SyncClientID"))
						{
							// With no RSClient registered, SyncClientID is stored as Guid.Empty.
							if (_environment.Container.IsRegistered<RSClient>())
							{
								var registeredClient = _environment.Container.Resolve<RSClient>();
								newStatisticsItem.SyncClientID = registeredClient.ID;
							}
							else
								newStatisticsItem.SyncClientID = Guid.Empty;
						}
						// Counts every model item at the moment of saving.
						newStatisticsItem.ItemsCount = _environment.Model.GetAllItems().Count();

						_environment.Model.Save(newStatisticsItem);
					}
					else
				    { 
						_log.Error("Failed to create login statistics. DataType seems to be missing.", nameof(_store_PostInitLoadCompleteEvent));
					}
				}
				catch(Exception ex)
				{
					_log.Error("Error saving startup statistics", ex, nameof(_store_PostInitLoadCompleteEvent));
				}

				// When the store did not initialize at pre-init, this waits for any running
				// CurrentInit before sending the framework-initialized message.
				if (!_store.InitializeOnPreInit)
				{
					if (CurrentInit != null)
						CurrentInit.Wait();
					SendFrameworkInitializedmessage();
				}

				
				// Send login event
				Task.Run(() =>
				{
					try
					{
						// The event is skipped if the environment or dispatcher is unavailable
						// when the task runs.
						if (_environment != null && _eventDispatcher != null)
						{
							var login = (dynamic)_environment.Model.CreateNew(RSEntityTypes.RSApplicationOpenedEvent);
							login.MillisecondsToOpen = totalStartupDuration;
							_eventDispatcher.RaiseEvent(login);
						}
					}
					catch (Exception ex)
					{
						_log.Error("Error casting RSApplicationOpenedEvent", ex, nameof(_store_PostInitLoadCompleteEvent));
					}
				});
				// Returning here keeps the restart below reserved for a failed load.
				return;
			}

			
			// Error loading the store, restart the application
			_log.SevereUnhandledException("Error in datamanager PostInit. Restarting application", e.Error, nameof(_store_PostInitLoadCompleteEvent));
			_container.Resolve<IRSProductionApplication>().RestartApplication(false, 10, false, "", "", "", "", "");
		}
	}
}
