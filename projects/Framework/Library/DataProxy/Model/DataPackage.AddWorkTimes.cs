/*
 * Converts loosely typed work-time records into compressed work-time objects and appends them to
 * the package's WorkTimes list. Each record is read through dynamic binding, so property names are
 * resolved at runtime and a missing member throws at that point rather than failing to compile.
 * Records that are already compressed, or that lack a producing unit, interval start or production
 * data, are skipped without notice. For each accepted record, order and article references,
 * production settings and three child collections are copied into new compressed objects, and
 * intervals longer than ten days are then passed to VerifyIntervalInPreviousPackages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        /// <summary>
        /// Appends to WorkTimes rather than replacing it, and it does not check IDs, so passing the
        /// same records twice adds them twice.
        /// </summary>
        public void AddWorkTimes(List<object> data)
        {
            // The list is created only when absent, so entries from earlier calls are kept.
            if (WorkTimes == null)
            {
                WorkTimes = new List<CompressedProducingUnitWorkTime>();
            }

            foreach (dynamic item in data)
            {
                // The runtime type is tested, so any CompressedBase or derived type is skipped.
                // The && operators short-circuit, so the later property reads run only on records
                // that passed the earlier tests.
                if (!typeof(CompressedBase).IsAssignableFrom(item.GetType())
                    && item.ProducingUnit != null
                    && item.IntervalStart != null
                    && item.ProductionData != null)
                {
                    CompressedProducingUnitWorkTime compressedWorkTime = new CompressedProducingUnitWorkTime();
                    compressedWorkTime.ID = item.ID;
                    compressedWorkTime.ProducingUnitID = item.ProducingUnit.ID;
                    // True only when EntityTypeID equals RSOrderUsage; every other entity type
                    // yields false.
                    compressedWorkTime.IsOrderusage = item.EntityTypeID == RSEntityTypes.RSOrderUsage;

                    // An order is copied only for order usages that actually reference one. When
                    // Order.Article is null, the compressed order's ArticleID is left unassigned.
                    if (item.EntityTypeID == RSEntityTypes.RSOrderUsage && item.Order != null)
                    {
                        CompressedProductionOrder order = new CompressedProductionOrder();
                        order.ID = item.Order.ID;
                        order.Name = item.Order.Name;
                        order.OrderedQuantity = item.Order.OrderedQuantity;
                        if (item.Order.Article != null)
                        {
                            order.ArticleID = item.Order.Article.ID;
                        }
                        compressedWorkTime.Order = order;
                    }
                    else
                    {
                        // Any entry that is not an order usage with an order gets an explicit null
                        // here.
                        compressedWorkTime.Order = null;
                    }

                    // For order usages the article is reachable through Order.ArticleID, so the
                    // entry's own ArticleID is set to Guid.Empty. For other types it is copied
                    // only when Article is present and is otherwise not assigned.
                    if (item.EntityTypeID == RSEntityTypes.RSOrderUsage)
                    {
                        compressedWorkTime.ArticleID = Guid.Empty;
                    }
                    else if (item.Article != null)
                    {
                        compressedWorkTime.ArticleID = item.Article.ID;
                    }

                    compressedWorkTime.IntervalStart = item.IntervalStart ?? DateTime.MinValue;
                    compressedWorkTime.IntervalEnd = item.IntervalEnd;
                    compressedWorkTime.ExcludeFromReports = item.ExcludeFromReports;

                    // A new production-data object is filled field by field, so the compressed
                    // entry does not hold the source record's object.
                    compressedWorkTime.ProductionData = new CompressedProductionData();
                    compressedWorkTime.ProductionData.AssignedCycleTime = item.ProductionData.AssignedCycleTime;
                    compressedWorkTime.ProductionData.AssignedSetupTime = item.ProductionData.AssignedSetupTime;
                    compressedWorkTime.ProductionData.DisableCycleSignalStopHandling = item.ProductionData.DisableCycleSignalStopHandling;
                    compressedWorkTime.ProductionData.GoalValueOEE = item.ProductionData.GoalValueOEE;
                    compressedWorkTime.ProductionData.LongestCycleTime = item.ProductionData.LongestCycleTime;
                    compressedWorkTime.ProductionData.OptimalCycleTime = item.ProductionData.OptimalCycleTime;
                    compressedWorkTime.ProductionData.ProductionStopThreshold = item.ProductionData.ProductionStopThreshold;
                    compressedWorkTime.ProductionData.ShortestStopToDisplay = item.ProductionData.ShortestStopToDisplay;
                    compressedWorkTime.ProductionData.UnitsPerCycle = item.ProductionData.UnitsPerCycle;
                    compressedWorkTime.ProductionData.SetupCycles = item.ProductionData.SetupCycles;

                    if (item.ProducingUnitWorkTimeProducedUnits != null)
                    {
                        // The collection is cast to RSReferenceCollectionBase and enumerated as
                        // IRSProxyItem. A collection of any other type makes the cast throw. The
                        // ID comes from the interface, while TimeStamp and Quantity are read
                        // dynamically.
                        IEnumerable<IRSProxyItem> producedUnits = (RSReferenceCollectionBase)item.ProducingUnitWorkTimeProducedUnits;
                        // ToList runs the projection immediately, so the cycles are built during
                        // this call and not on later enumeration.
                        compressedWorkTime.ProducingUnitWorkTimeProducedUnits = producedUnits.Select(x =>
                        {
                            CompressedWorkTimeCycle cycle = new CompressedWorkTimeCycle();
                            cycle.ID = x.ID;
                            dynamic producedUnit = x;
                            cycle.TimeStamp = producedUnit.TimeStamp;
                            cycle.Quantity = producedUnit.Quantity;
                            return cycle;
                        }).ToList();
                    }
                    else
                    {
                        // A missing source collection becomes an empty list, so the compressed
                        // entry always carries a non-null list. The same holds for scraps and
                        // reworks below.
                        compressedWorkTime.ProducingUnitWorkTimeProducedUnits = new List<CompressedWorkTimeCycle>();
                    }

                    if (item.ProducingUnitWorkTimeScraps != null)
                    {
                        IEnumerable<IRSProxyItem> scraps = (RSReferenceCollectionBase)item.ProducingUnitWorkTimeScraps;
                        compressedWorkTime.ProducingUnitWorkTimeScraps = scraps.Select(x =>
                        {
                            dynamic scrap = x;
                            CompressedScrap compressedScrap = new CompressedScrap();
                            compressedScrap.ID = scrap.ID;
                            compressedScrap.TimeStamp = scrap.TimeStamp;
                            compressedScrap.Quantity = scrap.Quantity;
                            // ScrapReasonID is null when the scrap has no reason.
                            compressedScrap.ScrapReasonID = scrap.ScrapReason != null ? scrap.ScrapReason.ID : null;
                            // Each scrap points back to the compressed work time that owns the
                            // list, which gives a two-way reference between parent and child.
                            compressedScrap.ProducingUnitWorkTime = compressedWorkTime;
                            compressedScrap.AddedBySignal = scrap.AddedBySignal;
                            compressedScrap.Comment = scrap.Comment;
                            return compressedScrap;
                        }).ToList();
                    }
                    else
                    {
                        compressedWorkTime.ProducingUnitWorkTimeScraps = new List<CompressedScrap>();
                    }

                    if (item.ProducingUnitWorkTimeReworks != null)
                    {
                        IEnumerable<IRSProxyItem> reworks = (RSReferenceCollectionBase)item.ProducingUnitWorkTimeReworks;
                        compressedWorkTime.ProducingUnitWorkTimeReworks = reworks.Select(x =>
                        {
                            dynamic rework = x;
                            CompressedRework compressedRework = new CompressedRework();
                            compressedRework.ID = rework.ID;
                            compressedRework.TimeStamp = rework.TimeStamp;
                            compressedRework.Quantity = rework.Quantity;
                            compressedRework.ReworkReasonID = rework.ReworkReason != null ? rework.ReworkReason.ID : null;
                            // Reworks get the same back-reference to their owning work time as
                            // scraps do.
                            compressedRework.ProducingUnitWorkTime = compressedWorkTime;
                            compressedRework.AddedBySignal = rework.AddedBySignal;
                            compressedRework.Comment = rework.Comment;
                            return compressedRework;
                        }).ToList();
                    }
                    else
                    {
                        compressedWorkTime.ProducingUnitWorkTimeReworks = new List<CompressedRework>();
                    }

                    // The entry is added before the long-interval check, so it stays in WorkTimes
                    // whether or not verification runs.
                    WorkTimes.Add(compressedWorkTime);

                    // Work times spanning more than ten days are checked against earlier packages
                    if (item.IntervalEnd != null && ((DateTime)item.IntervalEnd - item.IntervalStart).TotalDays > 10)
                    {
                        // The original dynamic record is passed, not the compressed copy. Example:
                        // an interval of 10.5 days triggers this call, while one of exactly 10
                        // days does not, because the test is strictly greater than 10.
                        VerifyIntervalInPreviousPackages(item, true);
                    }
                }
            }
        }
    }
}
