/*
 * Loads energy data for a date range into fresh result state, then aggregates it. Power sources
 * are validated and optionally filtered, and then split into four groups by which watt and
 * watt-hour series they have. Each group goes to its own loader task, and every energy type gets
 * one emission task and one price task; all of these run in parallel. Once every task finishes,
 * the collected powerSourceData is aggregated twice, by producing unit and by power source. With
 * calculateDetails set, production intervals and article data are then computed as well.
 */
using Deedle;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Services;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataRepositoryShared;
using Microsoft.Practices.ServiceLocation;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        /// <summary>
        /// A null or empty filter set means no filtering on that key.
        /// </summary>
        public void LoadEnergyData(DateTime startDate, DateTime endDate, TimeSpan groupByPeriod, bool calculateDetails, HashSet<Guid> producingUnitFilter = null, HashSet<Guid> powerSourceFilter = null)
        {
            try
            {
                // Results and shared collections are replaced before any task starts, so values
                // from an earlier call cannot mix with this one.
                data = new PowerResults();
                data.Start = startDate;
                data.End = endDate;
                data.Currency = ((dynamic)environment.Settings).EnergySettings.PriceCurrency.ShortName;

                // Reset data
                powerSourceData = new ConcurrentBag<ProducingUnitPowerData>();
                co2efactorsSerie = new ConcurrentDictionary<Guid, Series<DateTime, double>>();
                data.AverageCO2eFactor = 0.0;
                data.EmissonValues = new List<DataLogValue>();
                priceSerie = new ConcurrentDictionary<Guid, Series<DateTime, double>>();
                data.AverageCost = 0.0;
                data.CostValues = new List<DataLogValue>();


                // This are the power source which currently contain all log data. 
                producingUnitPowerSourceData = new List<ProducingUnitPowerData>();

                // Fill in result row for missing energy types
                FillMissingEnergyType();

                // Validate Power sources, fill in missing energytype if possible
                var validatedSources = ValidatePowerSources(environment.Model.GetItems(RSEntityTypes.PowerSource, true));

                // Filter power sources if used
                if (powerSourceFilter != null && powerSourceFilter.Count > 0)
                {
                    // Where is deferred, so each loader task evaluates this filter chain when it
                    // calls ToList.
                    validatedSources = validatedSources.Where(x => powerSourceFilter.Contains(x.ID));
                }

                // Filter producing units if used
                if (producingUnitFilter != null && producingUnitFilter.Count > 0)
                {
                    // Both filters apply together, so a source must match each one that is given.
                    validatedSources = validatedSources.Where(x => producingUnitFilter.Contains(((dynamic)x).ProducingUnit.ID));
                }


                // The loaders get an interval of one hour, or one minute in detail mode; over one
                // day that is 24 steps versus 1440.
                var defaultWattHourCalculationIntervall = TimeSpan.FromHours(1);

                // If calculateDetails is true we use a finer calculation interval
                if (calculateDetails)
                {
                    defaultWattHourCalculationIntervall = TimeSpan.FromMinutes(1);
                }

                var energyTypes = environment.Model.GetItems(new Guid("02e13860-79f9-48e8-b977-18ae4930854d"), true);

                // With 3 energy types this makes 4 + 6 = 10 slots, which the four tasks and the
                // loop fill exactly.
                Task[] tasks = new Task[4 + energyTypes.Count() * 2]; // 4 Task below + 2 Task per loop iteration

                int taskCounter = 0;
                // Sources are routed by which series they have: watt only, watt-hour, watt, and
                // watt-hour only. A source with both series goes to the second and third tasks,
                // and a source with neither goes to no task.
                tasks[taskCounter++] = Task.Run(() => this.LoadAndCalcWattHourData(startDate, endDate, ((IEnumerable<dynamic>)validatedSources).Where(x => x.WattHourSerie == null && x.WattSerie != null).Cast<IRSProxyItem>().ToList(), defaultWattHourCalculationIntervall));
                tasks[taskCounter++] = Task.Run(() => this.LoadWattHourData(startDate, endDate, ((IEnumerable<dynamic>)validatedSources).Where(x => x.WattHourSerie != null).Cast<IRSProxyItem>().ToList(), defaultWattHourCalculationIntervall));
                // Watt data uses groupByPeriod rather than the calculation interval.
                tasks[taskCounter++] = Task.Run(() => this.LoadWattData(startDate, endDate, ((IEnumerable<dynamic>)validatedSources).Where(x => x.WattSerie != null).Cast<IRSProxyItem>().ToList(), groupByPeriod));
                tasks[taskCounter++] = Task.Run(() => this.LoadAndCalcWattData(startDate, endDate, ((IEnumerable<dynamic>)validatedSources).Where(x => x.WattHourSerie != null && x.WattSerie==null).Cast<IRSProxyItem>().ToList(), defaultWattHourCalculationIntervall));

                foreach (var energyType in energyTypes)
                {
                    // The foreach variable is scoped per iteration, so each lambda keeps its own
                    // energyType.
                    tasks[taskCounter++] = Task.Run(() => this.LoadEmissionData(startDate, endDate, defaultWattHourCalculationIntervall, energyType));
                    tasks[taskCounter++] = Task.Run(() => this.LoadPriceData(startDate, endDate, defaultWattHourCalculationIntervall, energyType));
                }

                // If any task fails, WaitAll throws, the aggregation below is skipped and the
                // catch logs the error.
                Task.WaitAll(tasks);

                // The final flag is true for grouping by producing unit ID and false for grouping
                // by power source.
                CalculateAndPrepareEnergyData(startDate, endDate, groupByPeriod, powerSourceData.GroupBy(x => x.ProducingUnit.ID), true);
                CalculateAndPrepareEnergyData(startDate, endDate, groupByPeriod, powerSourceData.GroupBy(x => x.PowerSource), false);

                if (calculateDetails)
                {
                    // Preper data to let the matrix know it has been updated
                    LoadProductionIntervals(startDate, endDate);

                    // Calculate all article CO2 and Cost
                    CalculateArticleData(startDate, endDate);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so data may be left partly filled.
                log.UnhandledException(ex, "LoadEnergyData");
            }
        }
    }
}
