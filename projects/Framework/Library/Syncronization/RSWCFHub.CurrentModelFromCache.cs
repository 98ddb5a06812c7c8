/*
 * Builds and caches, per module, the list of proxy items a client should load at each load stage
 * (0, 1 or 2), taken from the running server's data model. Items are grouped by entity type, and
 * load-priority rules in that model decide whether each group is loaded whole, filtered by a
 * Python script, or left out. Stage 1 builds on stage 0, and stage 2 builds on stages 1 and 0,
 * through recursive calls. Each result excludes items already returned by an earlier stage.
 * Results are stored per module and stage, so repeated requests reuse the first computed list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Web;
using Common.Interfaces;
using Library.DataProxy;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;

namespace Library.Syncronization
{
    /// <summary>
    /// Server meant for common caching of data models and server time
    /// in an environment where applications are both interactive and client based simulations
    /// are running while server time is being forwarded
    /// </summary>
    public partial class RSWCFHub : RSClient, IRSProductionSystemService, IPolicyRetriever, IRSProductionSystemRestFulDataService
    {
            private List<IRSProxyItem> GetCurrentModelFromCache(int loadType, Guid loadSessionID, Guid moduleID)
            {
                ClearOldCache();
                // The cache entry is keyed by module ID alone, so the loadSessionID is recorded
                // only when the entry is first created.
                if (!loadSessionCache.ContainsKey(moduleID))
                    loadSessionCache.AddItem(moduleID, new LoadSessionCacheItem() { LastUse = DateTime.Now, LoadSessionID = loadSessionID, ModuleID = moduleID });
                var q = loadSessionCache.GetItem(moduleID);
                q.LastUse = DateTime.Now;
                // Each stage is computed once per module entry, and later calls return the stored
                // list unchanged.
                if (!q.LoadTypeCache.ContainsKey(loadType))
                {
                    var allItems = new List<IRSProxyItem>();
                    var priorItems = new List<IRSProxyItem>();
                    // A missing server component or a null data model both throw before any
                    // caching happens.
                    var cs = CurrentSystem.GetAvailableComponents().OfType<IServerClient>().FirstOrDefault();
                    if (cs == null)
                        throw new Exception("Server not started");
                    if (cs.GetDataModel() == null)
                        throw new Exception("Server not started");
                    // The stage picks the priority type: 0 uses PreInit, 1 uses PostInit and 2
                    // uses BigObjects.
                    var priorityType = RSEntityTypes.LoadPriority_PreInit;
                    if (loadType == 1)
                    {
                        // The recursive call also fills the cache for lower stages, so a first
                        // request for stage 2 computes and stores stages 0, 1 and 2.
                        priorItems.AddRange(GetCurrentModelFromCache(0, loadSessionID, moduleID));
                        priorityType = RSEntityTypes.LoadPriority_PostInit;
                    }
                    else if (loadType == 2)
                    {
                        priorItems.AddRange(GetCurrentModelFromCache(1, loadSessionID, moduleID));
                        priorItems.AddRange(GetCurrentModelFromCache(0, loadSessionID, moduleID));
                        priorityType = RSEntityTypes.LoadPriority_BigObjects;
                    }
                    var types = ((List<IRSProxyItem>)((dynamic)cs.GetDataModel()).GetAllItems()).GroupBy(e => e.EntityTypeID).Select(g => g);
                    var priorityItems = (List<IRSProxyItem>)((dynamic)cs.GetDataModel()).GetItems(RSEntityTypes.LoadPriority);
                    // Rules need both a priority type and an entity type, because both are
                    // dereferenced in the matching below.
                    priorityItems = priorityItems.Where(x => ((dynamic)x).PriorityType != null).ToList();
                    priorityItems = priorityItems.Where(x => ((dynamic)x).EntityType != null).ToList();
                    List<IRSProxyItem> preferedOrder = priorityItems.Where(x =>
                        ((dynamic)x).SpecificSystemModule == null || ((dynamic)x).SpecificSystemModule.ID == moduleID).ToList();
                    foreach (var g in types)
                    {
                        var entityTypeID = g.FirstOrDefault().EntityTypeID;
                        // A rule matches when it names this entity type and either the current
                        // priority type or LoadPriority_All.
                        var sortingOrders = preferedOrder.Where(x => ((dynamic)x).EntityType.ID == entityTypeID &&
                            (((dynamic)x).PriorityType.ID == priorityType || ((dynamic)x).PriorityType.ID == RSEntityTypes.LoadPriority_All)).ToList();
                        if (sortingOrders.Count == 0)
                        {
                            // Maybe it is a type that inherits from the original type
                            entityTypeID = g.FirstOrDefault().BaseTypeID;
                            sortingOrders = preferedOrder.Where(x => ((dynamic)x).EntityType.ID == entityTypeID &&
                                (((dynamic)x).PriorityType.ID == priorityType || ((dynamic)x).PriorityType.ID == RSEntityTypes.LoadPriority_All)).ToList();
                        }
                        if (sortingOrders.Count > 0)
                        {
                            // A rule specific to this module wins over a global one.
                            dynamic searchOrder = sortingOrders.FirstOrDefault(x => ((dynamic)x).SpecificSystemModule != null && ((dynamic)x).SpecificSystemModule.ID == moduleID);
                            if (searchOrder == null)
                                searchOrder = sortingOrders.FirstOrDefault();
                            var scriptText = (string)searchOrder.FilterScript.ToString();
                            // An empty script or ReturnNoResult means the group contributes
                            // nothing to this stage.
                            if ((scriptText != null && scriptText != "") && !searchOrder.ReturnNoResult)
                            {
                                try
                                {
                                    List<IRSProxyItem> items = ((dynamic)cs.GetDataModel()).GetItems(entityTypeID);
                                    var h = PythonHost.Current;
                                    List<object> results = (List<object>)h.ExecuteExpression(scriptText, items);
                                    // The join keeps only members of this group whose ID appears
                                    // in the script's results, so extra results from the wider
                                    // item list are dropped.
                                    var v = from e in g
                                            join r in results on (object)e.ID equals ((dynamic)r).ID
                                            select e;
                                    allItems.AddRange(v.ToList());
                                }
                                catch
                                {
                                    // Any failure while running or matching the script loads the
                                    // whole group unfiltered.
                                    allItems.AddRange(g);
                                }
                            }
                        }
                        else if (loadType != 2)
                        {
                            // Types without a matching rule are loaded whole at stages 0 and 1 but
                            // never at stage 2.
                            allItems.AddRange(g);
                        }
                    }
                    // Except removes items that compare equal to ones from earlier stages, and the
                    // rest are sorted by ID.
                    q.LoadTypeCache.Add(loadType,
                        allItems.Except(priorItems).OrderBy(x => x.ID).ToList());
                }
                return q.LoadTypeCache[loadType];
            }
    }
}
