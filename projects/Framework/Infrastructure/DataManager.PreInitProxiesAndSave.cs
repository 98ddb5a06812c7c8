/*
 * Sets up proxies that were loaded before initialization and saves edited items for DataManager.
 * InitializePreInitProxyInstances registers proxies in the model and pairs each with its entity
 * and entity definition. It injects shared services into uninitialized ones through
 * InitializeProxyInstance, then passes them all to the report model. Save branches on the item's
 * state: disabled items are deleted, new items are stored and may run a create script, and other
 * items start a background save of all model changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils.Time;
using Common.Interfaces.Messages;
using Library.DataProxy;
using Library.DataProxy.Helpers;
using Library.DataProxy.Model;
using Library.DataRepositoryShared;
using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Scripting;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
	public partial class DataManager
	{
		public void InitializePreInitProxyInstances(IEnumerable<IRSProxyItem> proxies, IEnumerable<RSEntity> entities)
		{
			// Null proxies are skipped here and in the joins below.
			foreach (var proxy in proxies)
			{
				if (proxy != null)
					_model.AddItem(proxy);
			}

			long errorCount = 0;
			int total = 0;
			var modelTime = DateTime.Now;
			// A proxy survives both joins only if an entity has its ID and a definition matches
			// its EntityTypeID. Any other proxy is added to the model above but is never
			// initialized or reported.
			var proxiesAndEntities = proxies.Where(p => p != null).Join(entities, p => p.ID, e => e.Id, (p, e) => new { p, e })
				.Join(_entityDefinitions.Values, a => a.p.EntityTypeID, m => m.ID, (a, m) => new {proxy = a.p, entity = a.e, metaEntity = m })
				.ToList();
			total = proxiesAndEntities.Count;

			var initProxyTime = new TimeSpan(0);
			var addToReportModelTime = new TimeSpan(0);
			try
			{
				for (var i = 0; i < total; i++)
				{
					var current = proxiesAndEntities[i];
					var proxy = current.proxy;
					var entity = current.entity;
					var metaEntity = current.metaEntity;
					// Already-initialized proxies are skipped, so a repeated call does not inject
					// services again.
					if (proxy.Initialized == false)
					{
						var currentTime = DateTime.Now;
						// InitializeProxyInstance returns 0 or 1, so errorCount is the number of
						// proxies that failed.
						errorCount += InitializeProxyInstance(proxy, metaEntity, entity, _serializeHelper, _dispatcherHelper);
						initProxyTime += (DateTime.Now - currentTime);
					}
				}

				// Failed proxies are reported too. If anything in the loop throws, no proxies
				// reach the report model.
				_model.ReportModel.AddItems(proxiesAndEntities.Select(x => x.proxy).ToList());
			}
			catch (Exception ex)
			{
				_log.UnhandledException(ex, "InitializePreInitProxyInstances");
			}

			_log.Information(string.Format("Total error during model initialization: {0}  Total time: {1}, init-proxy time: {2} add to reportModel: {3}", errorCount, (DateTime.Now - modelTime).FormatTimeSpan(), initProxyTime.FormatTimeSpan(), addToReportModelTime.FormatTimeSpan()), "InitializePreInitProxyInstances");
		}

		private void SendProgressMessage(ProgressMessage msg)
		{
			// With no messenger the message is dropped. Otherwise it is sent through the
			// dispatcher helper.
			if (_messenger != null)
				_dispatcherHelper.Invoke(() =>
				{
					_messenger.Send<IProgressMessage>(msg);
				});
		}

		private int InitializeProxyInstance(IRSProxyItem proxy, RSMetaEntity metaEntity, RSEntity entity, ISerializeHelper serializer, IDispatcherHelper dispatcher)
		{
			// The dynamic casts reach members that IRSProxyItem does not expose. Services are set
			// before InitializeFields runs. Initialized becomes true only if every step succeeds,
			// so a failed proxy stays uninitialized.
			try
			{
				((dynamic)proxy)._environment = _environment;
				((dynamic)proxy)._serializeHelper = serializer;
				((dynamic)proxy)._dispatcherHelper = dispatcher;
				((dynamic)proxy)._container = _container;
				proxy.MetaEntity = metaEntity;
				proxy.MetaEntities = _entityDefinitions;
				proxy.DataSource = entity.Source;

				proxy.Model = _model;
				proxy.Python = _python;
				((dynamic)proxy).InitializeFields(entity, _model);

				proxy.Initialized = true;
			}
			catch (OutOfMemoryException ex)
			{
				// An out-of-memory error, whether thrown directly or wrapped as the inner
				// exception below, ends the process with exit code 8.
				_log.UnhandledException("Exiting the application because this could result in a faulty model.", ex, "InitializeProxyInstance");
				//stop app
				System.Environment.Exit(8);
			}
			catch (Exception ex)
			{
				if (ex.InnerException is OutOfMemoryException)
				{
					_log.UnhandledException("Exiting the application because this could result in a faulty model.", ex.InnerException, "InitializeProxyInstance");
					//stop app
					System.Environment.Exit(8);
				}

				// Any other failure is logged and counts as one error for the caller.
				_log.UnhandledException(ex, "InitializeProxyInstance");
				return 1;
			}

			return 0;
		}

		public void Save(IRSProxyItem item)
		{
			// Saving a Python library item initializes the Python engine first.
			if (item.EntityTypeID == RSEntityTypes.RSPythonLibrary)
			{
				var scripting = _container.Resolve<IPythonHost>();
				scripting.InitializePythonEngine();
			}

			if (item is CompressedBase)
			{
				var compItem = (CompressedBase)item;
				compItem.OnSave();
			}
			else if (CompressedBase.TryHandleLiveNestedSave(item))
			{
				// The save is handled by a live nested save, so all model changes are saved in the
				// background and the state branches below are skipped.
				Task.Factory.StartNew(() =>
				{
					var changeItems = _model.GetAllChanges();
					SaveChangeItems(changeItems);
				});
				return;
			}

			// A disabled CompressedBase item is never deleted here. It falls through to the final
			// branch.
			if (item.Disabled && !(item is CompressedBase))
			{
				if (DeleteItem(item))
				{
					_eventDispatcher.RaiseEvent(new ItemRemovedEvent { Item = item });
				}
			}
			else if (item.IsNew)
			{
				SaveNewItem(item);

				_eventDispatcher.RaiseEvent(new ItemAddedEvent { Item = item });

				var createScriptId = item.CreateScript;
				// Guid.Empty means no create script. The script runs with the new item bound to
				// "item", and its errors are only logged.
				if (createScriptId != Guid.Empty)
				{
					dynamic createScript = _model.GetItem(Guid.Empty, createScriptId, false);
					if (createScript != null && !string.IsNullOrEmpty(createScript.Value.Script))
					{
						try
						{
							var scripting = _container.Resolve<IPythonHost>();
							var scope = scripting.CreateEmptyScopeWithEnvironment();
							scope.SetVariable("item", item);
							scripting.ExecuteExpression(createScript.Value.Script, scope);
						}
						catch (Exception ex)
						{
							_log.UnhandledException(ex, "Save");
						}
					}
				}
			}
			else
			{
				// A disabled compressed item is saved as a change but reported as removed. Save
				// returns before the background save finishes.
				var enableCompressedItem = (item is CompressedBase && item.Disabled);
				Task.Factory.StartNew(() =>
				{
					var changeItems = _model.GetAllChanges();
					SaveChangeItems(changeItems);
				});
				if (enableCompressedItem)
				{
					_eventDispatcher.RaiseEvent(new ItemRemovedEvent { Item = item });
				}
			}
		}
	}
}
