/*
 * Converts one interval's OEE unit counts into totals for each production unit.
 * AddToProductionUnits finds the articles the interval's work times produced and picks at most one
 * factor per production unit. It prefers factors tied to one of those articles over factors with
 * an empty article list. Each count in data is then scaled by the chosen factor and either starts
 * a new entry in totalData.ProductionUnits or is added onto that unit's existing entry, so calls
 * that share totalData accumulate across intervals. The factor objects are dynamic, so their
 * members are bound only at runtime.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataRepositoryShared;



namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class OEEAsynchronCalculator
    {
        /// <summary>
        /// data holds this interval's counts and is only read; totalData is the running aggregate
        /// that gets changed. Each factor is used through its ProductionUnit, Factor and Articles
        /// members.
        /// </summary>
        private void AddToProductionUnits(CalculatedOEEDataItem data, CalculatedOEEDataItem totalData, List<dynamic> ProductionDataFactors, PreparedIntervalDataItem OEEInterval)
        {
            // With no factors, totalData is left unchanged.
            if (ProductionDataFactors.Count > 0)
            {
                // Only article usages that have an article, and order usages whose order has an
                // article, are considered. Other work times play no part in choosing factors.
                var ArticleWorkTimes = OEEInterval.WorkTimes.Where(x => x.EntityTypeID == RSEntityTypes.RSArticleUsage && x.Article != null).ToList();
                var OrderWorkTimes = OEEInterval.WorkTimes.Where(x => x.EntityTypeID == RSEntityTypes.RSOrderUsage && x.Order != null && x.Order.Article != null).ToList();
                // Merges the articles from both kinds of work time, so an article that appears in
                // both is considered once.
                var ProductionUnitFactors = ArticleWorkTimes.Select(x => x.Article).ToList().Union(OrderWorkTimes.Select(x => x.Order.Article)).Distinct().ToList();
                var SelectedFactors = new List<dynamic>();
                foreach (var Article in ProductionUnitFactors)
                {
                    // Articles is cast to RSReferenceCollectionBase, so Contains and Count are
                    // bound against that type. A factor whose Articles cannot be converted to it
                    // throws here.
                    foreach (var factor in ProductionDataFactors.Where(x => ((RSReferenceCollectionBase)x.Articles).Contains(Article)))
                    {
                        // The first matching factor wins for each production unit. When two
                        // article-specific factors share a unit, the order of articles and factors
                        // decides which one is used.
                        if (!SelectedFactors.Any(x => x.ProductionUnit == factor.ProductionUnit))
                        {
                            SelectedFactors.Add(factor);

                        }
                    }
                }
                // Factors with an empty article list are fallbacks that only fill units no
                // article-specific factor claimed. Example: F1 (unit X, articles {A}), F2 (unit X,
                // none) and F3 (unit Y, none), with article A in the interval, select F1 and F3.
                // F2 is skipped because X is already taken.
                foreach (var factor in ProductionDataFactors.Where(x => ((RSReferenceCollectionBase)x.Articles).Count == 0).ToList())
                {
                    if (!SelectedFactors.Any(x => x.ProductionUnit == factor.ProductionUnit))
                    {
                        SelectedFactors.Add(factor);

                    }
                }
                // Because at most one factor was selected per unit, each production unit receives
                // one scaled contribution from this interval.
                foreach (dynamic productionFactor in SelectedFactors)
                {
                    // Entries are matched by ProductionUnit, so this method adds at most one entry
                    // per unit.
                    var factorProductionUnit = totalData.ProductionUnits.FirstOrDefault(x => x.ProductionUnit == productionFactor.ProductionUnit);
                    if (factorProductionUnit == null)
                    {
                        CalculatedProductionUnit newProductionUnit;
                        // On a unit's first occurrence, every count is data's value times Factor.
                        // For example, OptimalProducedUnits_data of 200 at Factor 0.5 starts at
                        // 100.
                        totalData.ProductionUnits.Add(newProductionUnit = new CalculatedProductionUnit()
                        {
                            OptimalProducedUnits_data = data.OptimalProducedUnits_data * productionFactor.Factor,
                            ProducedUnits_Scheduled_data = data.ProducedUnits_Scheduled_data * productionFactor.Factor,
                            ProducedUnits_Total_data = data.ProducedUnits_Total_data * productionFactor.Factor,
                            ProducedUnitsGoalValue_data = data.ProducedUnitsGoalValue_data * productionFactor.Factor,
                            ProducedUnitsMaxValue_data = data.ProducedUnitsMaxValue_data * productionFactor.Factor,
                            ReworkedUnits_Scheduled_data = data.ReworkedUnits_Scheduled_data * productionFactor.Factor,
                            ReworkedUnits_Total_data = data.ReworkedUnits_Total_data * productionFactor.Factor,
                            ScrappedUnits_Scheduled_data = data.ScrappedUnits_Scheduled_data * productionFactor.Factor,
                            ScrappedUnits_Total_data = data.ScrappedUnits_Total_data * productionFactor.Factor,
                            ProductionUnit = productionFactor.ProductionUnit
                        }
                           );
                    }
                    else
                    {
                        // Later intervals add their scaled values to the existing entry. Example:
                        // 100 so far plus 80 at Factor 0.5 gives 140. unit and existingUnit
                        // always refer to this same entry.
                        var existingUnit = factorProductionUnit;
                        {
                            // The same nine counters set when a new entry is created are
                            // incremented here with the same Factor. A counter added to one branch
                            // must be added to the other as well, or totals will drift.
                            var unit = existingUnit;
                            {
                                unit.OptimalProducedUnits_data += data.OptimalProducedUnits_data * productionFactor.Factor;
                                unit = existingUnit;
                                {
                                    unit.ProducedUnits_Scheduled_data += data.ProducedUnits_Scheduled_data * productionFactor.Factor;
                                    unit = existingUnit;
                                    {
                                        unit.ProducedUnits_Total_data += data.ProducedUnits_Total_data * productionFactor.Factor;
                                        unit = existingUnit;
                                        {
                                            unit.ProducedUnitsGoalValue_data += data.ProducedUnitsGoalValue_data * productionFactor.Factor;
                                            unit = existingUnit;
                                            {
                                                unit.ProducedUnitsMaxValue_data += data.ProducedUnitsMaxValue_data * productionFactor.Factor;
                                                unit = existingUnit;
                                                {
                                                    unit.ReworkedUnits_Scheduled_data += data.ReworkedUnits_Scheduled_data * productionFactor.Factor;
                                                    unit = existingUnit;
                                                    {
                                                        unit.ReworkedUnits_Total_data += data.ReworkedUnits_Total_data * productionFactor.Factor;
                                                        unit = existingUnit;
                                                        {
                                                            unit.ScrappedUnits_Scheduled_data += data.ScrappedUnits_Scheduled_data * productionFactor.Factor;
                                                            unit = existingUnit;
                                                            // Only the counters change on update; ProductionUnit
                                                            // keeps the value set when the entry was created.
                                                            unit.ScrappedUnits_Total_data += data.ScrappedUnits_Total_data * productionFactor.Factor;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
