/*
 * Keeps in-memory, time-sorted interval lists of prepared report items, one list per category, and
 * routes items into and out of them by their entity type or base type. Single items are added
 * directly. Bulk adds are buffered in a thread-safe list and drained by a chain of tasks that run
 * one after another. Deferred removals wait in a second list and are pruned in batches by a
 * background loop, which starts when the framework-initialized message arrives and runs until the
 * environment reports shutdown. GetDimensionIntervals has the data model load the requested range
 * before reading the shift, break, interval and work-time lists.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.DataRepositoryShared.Syncronization;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Library.DataProxy.Model
{
    public partial class ReportModelCache : IReportModelCache
    {
        #region Class Variables

        /// <summary>
        /// Tail of the chain of bulk drain jobs; null until the first AddItems call, and only read
        /// or replaced under bulkTaskLock.
        /// </summary>
        Task currentBulkTask;
        private readonly object bulkTaskLock = new object();

        /// <summary>
        /// Buffer filled by AddItems and emptied by the drain jobs through GetAndClearList.
        /// </summary>
        private ThreadsafeGenericList<IRSProxyItem> bulkList = new ThreadsafeGenericList<IRSProxyItem>();
        /// <summary>
        /// Items waiting for removal; RemoveItemDeferred appends to it, and the prune loop deletes
        /// each entry only after its RemoveItem call returns without throwing.
        /// </summary>
        private ThreadsafeGenericList<object> deferredItemsToRemove = new ThreadsafeGenericList<object>();
        private ILog log;
        private IUnityContainer container;
        /// <summary>
        /// Resolved lazily by the prune loop once the container has it registered; null before
        /// that.
        /// </summary>
        private IEnvironment environment;
        IMessenger messenger;

        /// <summary>
        /// With these two values the loop removes at most 100 items per 2000 ms cycle, so 1000
        /// queued items need ten cycles, at least 20 seconds.
        /// </summary>
        int numberOfDeferredItemsToRemoveBatchSize = 100;
        int sleepTimeBetweenDeferredBatchJobs = 2000;
        #endregion

        #region Properties

        /// <summary>
        /// One sorted list per item category; RemoveItem picks the list by type, and
        /// GetDimensionIntervals reads four of them.
        /// </summary>
        public SortedIntervalReportList<object> PreparedStops { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<PreparedCycleDataItem> PreparedCycles { get; set; } = new SortedIntervalReportList<PreparedCycleDataItem>();
        public SortedIntervalReportList<object> PreparedScraps { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedReworks { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedShifts { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedShiftBreaks { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedWorkTimes { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedIntervals { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedOEEIntervals { get; set; } = new SortedIntervalReportList<object>();
        public SortedIntervalReportList<object> PreparedSetupStatusIntervals { get; set; } = new SortedIntervalReportList<object>();
        #endregion

        public ReportModelCache(ILog log, IUnityContainer container)
        {
            this.log = log;
            this.container = container;
            // Resolved here because FrameworkInitialized needs it to unregister; the environment
            // is left for the prune loop to resolve later.
            messenger = container.Resolve<IMessenger>();
            messenger.Register<FrameworkInitialized>(this, FrameworkInitialized);
        }

        private void FrameworkInitialized(FrameworkInitialized msg)
        {
            // Starts the endless prune loop on a pool thread; unregistering right after keeps a
            // repeated message from starting a second loop.
            Task.Run(() => { this.PruneDeferredItemsToRemove(); });
            messenger.Unregister(this);
        }


        /// <summary>
        /// Results come in the order shifts, shift breaks, intervals, work times; the stop, cycle,
        /// scrap, rework, OEE and setup-status lists are not included.
        /// </summary>
        public List<object> GetDimensionIntervals(DateTime dataIntervalStart, DateTime dataIntervalEnd, IDataModel dataModel)
        {
            // Called before any list is read, so the range is requested from the data model first.
            dataModel.DataPackagingService.EnsureDataPackageLoaded(dataIntervalStart, dataIntervalEnd);

            // The list returned for shifts becomes the result, and the other three are appended to
            // it.
            var res = PreparedShifts.GetIntersectingIntervals(dataIntervalStart, dataIntervalEnd);
            res.AddRange(PreparedShiftBreaks.GetIntersectingIntervals(dataIntervalStart, dataIntervalEnd));
            res.AddRange(PreparedIntervals.GetIntersectingIntervals(dataIntervalStart, dataIntervalEnd));
            res.AddRange(PreparedWorkTimes.GetIntersectingIntervals(dataIntervalStart, dataIntervalEnd));

            return res;
        }


        public void AddItem(IRSProxyItem item, bool update = false, bool bulk = false)
        {

            // The entity type is tried first; only when that call returns false is the same item
            // retried under its base type.
            if (!AddItemToSortedList(item, item.EntityTypeID, update, bulk))
            {
                AddItemToSortedList(item, item.BaseTypeID, update, bulk);
            }

        }
        public void RemoveItem(object item)
        {
            // Null and objects that are not IRSProxyItem are ignored, and an item whose types
            // match none of the checks below is left untouched.
            if (item != null && typeof(IRSProxyItem).IsAssignableFrom(item.GetType()))
            {
                IRSProxyItem irspItem = item as IRSProxyItem;
                // Checks run in this order and the first match returns, so an item whose entity
                // type and base type map to different lists is removed only from the list of the
                // earlier check.
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSCategorizedStop || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSCategorizedStop)
                {
                    PreparedStops.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSShiftInstance || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSShiftInstance)
                {
                    PreparedShifts.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitCycle || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitCycle)
                {
                    // Cycles and OEE items are cast to their element types; an item of another
                    // runtime type becomes null here.
                    PreparedCycles.RemoveItem(item as PreparedCycleDataItem);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitScrap || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitScrap)
                {
                    PreparedScraps.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitRework || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitRework)
                {
                    PreparedReworks.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitWorkTime || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSProducingUnitWorkTime)
                {
                    PreparedWorkTimes.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSShiftBreakInstance || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSShiftBreakInstance)
                {
                    PreparedShiftBreaks.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSSetupStatusInterval || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSSetupStatusInterval)
                {
                    PreparedSetupStatusIntervals.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSOperatorWorkTime || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSOperatorWorkTime )
                {
                    PreparedIntervals.RemoveItem(item);
                    return;
                }
                if (irspItem.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSOEETotalDataItem || irspItem.BaseTypeID == global::DataRepositoryShared.RSEntityTypes.RSOEETotalDataItem)
                {
                    PreparedOEEIntervals.RemoveItem(item as PreparedIntervalDataItem);
                    return;
                }

            }
        }

        /// <summary>
        /// Only queues the item; the removal happens later in the prune loop, within one or more
        /// 2000 ms cycles, once FrameworkInitialized has started that loop.
        /// </summary>
        public void RemoveItemDeferred(object item)
        {

            deferredItemsToRemove.AddItem(item);


        }

        private void PruneDeferredItemsToRemove()
        {
            bool continueDeferFlag = true;
            while (continueDeferFlag)
            {
                try
                {
                    // The sleep comes first, so even the first batch waits 2000 ms, and an empty
                    // queue still costs one wake-up per cycle.
                    Thread.Sleep(this.sleepTimeBetweenDeferredBatchJobs);

                    if (deferredItemsToRemove.Count > 0)
                    {
                        var candidateList = deferredItemsToRemove.GetList().Take(numberOfDeferredItemsToRemoveBatchSize);

                        // Copying the batch lets the loop below delete entries from
                        // deferredItemsToRemove without changing the sequence being enumerated.
                        List<object> quickList = new List<object>(candidateList);

                        foreach (var item in quickList)
                        {

                            try
                            {
                                RemoveItem(item);
                                // Removed from the queue only after RemoveItem succeeds; an item
                                // that throws stays queued and is retried every cycle.
                                deferredItemsToRemove.RemoveItem(item);
                            }
                            catch (Exception ex)
                            {

                                log.UnhandledException(ex, "PruneDeferredItemsToRemove");
                            }
                        }
                    }
                    // Check if we should shut down.
                    if (environment == null && container.IsRegistered<IEnvironment>())
                    {
                        environment = container.Resolve<IEnvironment>();
                    }
                    // Until an IEnvironment is registered the flag stays true, so the loop keeps
                    // running.
                    if (environment != null)
                    {
                        continueDeferFlag = !environment.ShuttingDown;
                    }


                }
                catch (Exception ex)
                {
                    // Errors outside the per-item handling are logged and the loop goes on to the
                    // next cycle.
                    log.UnhandledException(ex, "PruneDeferredItemsToRemove");
                }

            }


        }

        public void AddItems(List<IRSProxyItem> items)
        {
            // Items are buffered before the lock is taken, so a drain job already running can pick
            // them up.
            this.bulkList.AddItems(items);
           
            // Each call queues a bulk job behind the previous one, so jobs never run side by side
            // and every added item has a job after it that drains the bulk list until it is empty.
            lock (bulkTaskLock)
            {
                Action drain = new Action(() => {
                    try
                    {
                        // Repeats while other AddItems calls keep adding during the drain, and
                        // ends only when a check finds the buffer empty.
                        while (this.bulkList.Count > 0)
                        {
                            foreach (var b in this.bulkList.GetAndClearList())
                            {
                                try
                                {
                                    // Passes bulk as true; an item that throws is skipped so the
                                    // rest of the batch is still added.
                                    AddItem(b, false, true);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                });
                // ContinueWith runs the next drain even when the previous task faulted; for
                // example, three quick calls give three drains run in order, and the later ones
                // often find the buffer already empty and return at once.
                currentBulkTask = currentBulkTask == null ? Task.Factory.StartNew(drain) : currentBulkTask.ContinueWith(t => drain());
            }
        }
       
    }
}
