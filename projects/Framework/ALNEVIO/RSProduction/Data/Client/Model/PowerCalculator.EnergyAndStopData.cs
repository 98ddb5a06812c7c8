/*
 * Turns logged kWh and watt series into per-producing-unit and per-power-source energy, cost and
 * CO2e figures, then attributes energy used during recorded stops to stop reasons.
 * CalculateAndPrepareEnergyData runs in two modes. With isProducingUnit true it fills
 * data.ProducingUnitData with one entry per group. With it false it builds power-source entries,
 * hangs each under its producing-unit entry in that list, merges its series into that parent and
 * writes the grand totals on data. The power-source pass also fills producingUnitPowerSourceData,
 * which CalculateStopData walks, so the stop calculation must come after it.
 */
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Deedle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        #region Private methods

        /// <summary>
        /// Each group is summed over its ProducingUnitPowerData items, and start, end and period
        /// set the time grid that the summed series are joined onto. The running totals below
        /// gather across groups but are written to data only in power-source mode.
        /// </summary>
        private void CalculateAndPrepareEnergyData(DateTime start, DateTime end, TimeSpan period, IEnumerable<IGrouping<Guid, ProducingUnitPowerData>> producingUnits, bool isProducingUnit)
        {
            double totalCost = 0.0;
            double totalC02e = 0.0;
            double totalkwh = 0.0;
            double wattHourThreshold = 0.0;
            double wattThreshold = 0.0;
            // These stay null until the first group is processed, and with no groups they remain
            // null, which the final block checks before taking max and last watt.
            Series<DateTime, double> totalPowerSerie = null;
            Series<DateTime, double> totalWattSerie = null;

            foreach (IGrouping<Guid, ProducingUnitPowerData> producingUnitData in producingUnits)	//Take the kWh serias and add so we have a total
            {
                List<Series<DateTime, double>> lseries = new List<Series<DateTime, double>>();
                List<Series<DateTime, double>> lWattseries = new List<Series<DateTime, double>>();
                // A series built from start, end and period goes in as the first column, so the
                // joined frame also carries those grid keys.
                lseries.Add(CreateTimeSerie(CreateEmptyList(start, end, period)));
                lWattseries.Add(CreateTimeSerie(CreateEmptyList(start, end, period)));
                double maxKiloWattHourValue = 0.0;
                double maxWattValue = 0.0;
                foreach (ProducingUnitPowerData powerData in producingUnitData)
                {
                    // Items with no logged values add neither a column nor their threshold, so the
                    // group threshold sums only items that log data.
                    if (powerData.KiloWattHourValues.Count > 0)
                    {
                        lseries.Add(CreateTimeSerie(powerData.KiloWattHourValues));
                        maxKiloWattHourValue += powerData.WattHourThreshold;
                    }
                    if (powerData.WattValues.Count > 0)
                    {
                        lWattseries.Add(CreateTimeSerie(powerData.WattValues));
                        maxWattValue += powerData.WattThreshold;
                    }
                }
                // Example: logs with 10:00=2 and with 10:00=1, 10:15=3 give rows 10:00 (2,1) and
                // 10:15 (0,3), so SumColumns yields 3 and 3.
                Frame<DateTime, int> powercolumns = Frame.FromColumns(lseries).FillMissing(0.0);			//Reindex all datalogs, empty data = 0
                Frame<DateTime, int> wattcolumns = Frame.FromColumns(lWattseries).FillMissing(0.0);         //Reindex all datalogs, empty data = 0
                Series<DateTime, double> summedPower = SumColumns(powercolumns);							//Take the kwh serias and add so we have a total
                Series<DateTime, double> summedWattPower = SumColumns(wattcolumns);
                // Empty defaults, so a failure in the price or factor join below still leaves the
                // group with an entry.
                Frame<DateTime, int> costColumns = Frame.CreateEmpty<DateTime, int>(); 
                Series<DateTime, double> summedCost = new Series<DateTime, double>(new DateTime[0], new double[0]);
                Frame<DateTime, int> co2efficienceColumns = Frame.CreateEmpty<DateTime, int>();
                Series<DateTime, double> summedCO2e = new Series<DateTime, double>(new DateTime[0], new double[0]);
                try
                {
                    // The price comes from the first item's energy type, so a group is priced as
                    // one energy type. The forward fill acts on the price series before the join,
                    // so it only fills gaps inside that series. Power times with no price key get
                    // 0 from the join's fill. Example: price key 10:00=0.5 and power 10:00=4,
                    // 10:15=2 give costs 2 and 0.
                    costColumns = Frame.FromColumns(new[] { summedPower, priceSerie[producingUnitData.First().EnergyType].FillMissing(Direction.Forward) }).FillMissing(0.0);  //Take the total price together with the total kWh
                    // Column 0 is summedPower and column 1 the price, by their order in the array
                    // above.
                    summedCost = costColumns.GetColumn<double>(0) * costColumns.GetColumn<double>(1);                                                                           //Calculate the total cost (kWh * Cost)
                }
                catch (Exception exc)
                {
                    // Any failure in the lookup or join is logged and processing goes on with the
                    // empty cost series.
                    log.UnhandledException(exc, "CalculateAndPrepareEnergyData");
                }

                try
                {
                    // Same join as the cost, with the CO2e factor of the energy type in place of
                    // the price.
                    co2efficienceColumns = Frame.FromColumns(new[] { summedPower, co2efactorsSerie[producingUnitData.First().EnergyType].FillMissing(Direction.Forward) }).FillMissing(0.0);   //Take the CO2e factors together with the total kWh
                    summedCO2e = co2efficienceColumns.GetColumn<double>(0) * co2efficienceColumns.GetColumn<double>(1);                                                                         //Calculate the total CO2e (kWh * CO2e factor)
                }
                catch (Exception exc)
                {
                    log.UnhandledException(exc, "CalculateAndPrepareEnergyData");
                }

                // MaxWatt is the group's highest summed watt value and LastWatt the latest summed
                // value at or before RSDateTime.Now, both to two decimals.
                var newPowerData = new ProducingUnitPowerData
                {
                    ProducingUnit = producingUnitData.First().ProducingUnit,
                    KiloWattHourValuesPerHour = ConvertToDataLogList(SumPerTimePeriod(summedPower, TimeSpan.FromHours(1), Lookup.Exact)),
                    WattHourThreshold = maxKiloWattHourValue,
                    WattThreshold = maxWattValue,
                    MaxWatt = Math.Round(summedWattPower.Max(), 2),
                    LastWatt = Math.Round(summedWattPower.Where(x => x.Key <= RSDateTime.Now).SortByKey().LastValue(), 2)
                };
               
                // Power-source mode: the group key is the power source, and the entry gets full
                // series and totals and is attached to its producing unit.
                if (!isProducingUnit)
                {                    
                    newPowerData.KiloWattHourValues = ConvertToDataLogList(summedPower);
                    newPowerData.WattValues = ConvertToDataLogList(summedWattPower);
                    newPowerData.TotalkWh = Math.Round(summedPower.Sum(), 2);
                    newPowerData.TotalCost = Math.Round(summedCost.Sum(), 2);
                    newPowerData.TotalCO2e = Math.Round(summedCO2e.Sum(), 2);
                    newPowerData.PowerSource = producingUnitData.Key;
                    newPowerData.Name = environment.Model.GetItem(producingUnitData.Key).Caption;
                    newPowerData.EnergyType = producingUnitData.First().EnergyType;

                    // The parent is looked up in data.ProducingUnitData, so the producing-unit
                    // pass must have filled that list first.
                    var parent = data.ProducingUnitData.Where(x => x.ProducingUnit == producingUnitData.First().ProducingUnit).FirstOrDefault();

                    parent?.PowerSources.Add(newPowerData);
                    newPowerData.Parent = parent;

                    // The parent totals grow with each source, ending as sums over all sources of
                    // that unit.
                    parent.TotalCost += newPowerData.TotalCost;
                    parent.TotalCO2e += newPowerData.TotalCO2e;
                    parent.TotalkWh += newPowerData.TotalkWh;

                    // Merging walks the parent's sample times only, adding the source value where
                    // the source has the same time. Example: parent 10:00=5, 10:15=3 and source
                    // 10:00=2, 10:30=4 give 10:00=7, 10:15=3; the 10:30 source value is dropped.
                    if (parent.WattValues.Count() > 0)
                    {
                        List<DataLogValue> summedWatts = new List<DataLogValue>();

                        foreach (DataLogValue value in parent.WattValues)
                        {
                            if (summedWattPower.ContainsKey(value.Time))
                            {
                                summedWatts.Add(new DataLogValue(value.Time, value.Value + summedWattPower[value.Time]));
                            }
                            else
                            {
                                summedWatts.Add(new DataLogValue(value.Time, value.Value));
                            }
                        }

                        parent.WattValues = summedWatts;
                        parent.MaxWatt = Math.Round(parent.WattValues.Max(x => x.Value), 2);

                        // LastOrDefault gives null when no parent sample is at or before now, and
                        // the ?? turns that into 0.
                        parent.LastWatt = Math.Round(parent.WattValues.Where(x => x.Time <= RSDateTime.Now).OrderBy(x => x.Time).LastOrDefault()?.Value ?? 0.0, 2);
                    }
                    else
                    {
                        // The first source for a parent supplies the parent's watt series as it
                        // stands.
                        parent.WattValues.AddRange(newPowerData.WattValues);
                    }

                    // kWh merging follows the watt rules, but no peak or last value is recomputed
                    // for it.
                    if (parent.KiloWattHourValues.Count() > 0)
                    {
                        List<DataLogValue> summedkwh = new List<DataLogValue>();

                        foreach (DataLogValue value in parent.KiloWattHourValues)
                        {
                            if (summedPower.ContainsKey(value.Time))
                            {
                                summedkwh.Add(new DataLogValue(value.Time, value.Value + summedPower[value.Time]));
                            }
                            else
                            {
                                summedkwh.Add(new DataLogValue(value.Time, value.Value));
                            }
                        }

                        parent.KiloWattHourValues = summedkwh;

                    }
                    else
                    {
                        parent.KiloWattHourValues.AddRange(newPowerData.KiloWattHourValues);
                    }
                    
                    // Collected here for CalculateStopData to walk.
                    producingUnitPowerSourceData.Add(newPowerData);
                }
                else
                {
                    // Producing-unit mode: the entry carries only hourly kWh, thresholds and watt
                    // peaks, and is named after the unit.
                    newPowerData.Name = newPowerData.ProducingUnit.Caption;
                    this.data.ProducingUnitData.Add(newPowerData);
                }

                // These sums are written to data only in power-source mode.
                totalCost += newPowerData.TotalCost;
                totalC02e += newPowerData.TotalCO2e;
                totalkwh += newPowerData.TotalkWh;

                wattHourThreshold += newPowerData.WattHourThreshold;
                wattThreshold += newPowerData.WattThreshold;

                // Each group's summed series is added point by point onto the running total
                // series.
                if (totalPowerSerie == null)
                {
                    totalPowerSerie = summedPower;
                }
                else
                {
                    totalPowerSerie += summedPower;
                }

                if (totalWattSerie == null)
                {
                    totalWattSerie = summedWattPower;
                }
                else
                {
                    totalWattSerie += summedWattPower;
                }
            }
            if (isProducingUnit)
            {
                // Sorted by unit caption once every group has been added.
                data.ProducingUnitData = this.data.ProducingUnitData.OrderBy(x => x.ProducingUnit.Caption).ToList();
            }else
            {
                data.TotalWattHourValues = ConvertToDataLogList(totalPowerSerie);
                data.TotalWattHourValuesPerHour = ConvertToDataLogList(SumPerTimePeriod(totalPowerSerie, TimeSpan.FromHours(1), Lookup.Exact));
                data.TotalWattValues = ConvertToDataLogList(totalWattSerie);
                data.TotalCO2e = totalC02e;
                data.TotalCost = totalCost;
                data.WattHourThreshold = wattHourThreshold;
                data.WattThreshold = wattThreshold;
                data.TotalkWh = totalkwh;
                // A null series means no groups were processed, so 0 is reported.
                data.TotalMaxWatt = totalWattSerie == null ? 0 : Math.Round(totalWattSerie.Max(),2);
                data.LastWatt = totalWattSerie == null ? 0 : Math.Round(totalWattSerie.Where(x => x.Key <= RSDateTime.Now).SortByKey().LastValue(), 2); ;
            }
        }
              
        /// <summary>
        /// For each power source collected by the power-source pass, sums the kWh, CO2e and cost
        /// logged inside each stop of its producing unit. It stores the sums per stop reason and as
        /// waste totals on the source, then builds totals across data.ProducingUnitData by stop
        /// reason.
        /// </summary>
        private void CalculateStopData(DateTime startDate, DateTime endDate)
        {
            for (int i = 0; i < this.producingUnitPowerSourceData.Count; i++)
            {
                double stopkwh = 0;
                double stopCO2 = 0;
                double stopCost = 0;

                // Stops are read for the source's producing unit, so every source of one unit is
                // matched against the same stops.
                List<RSStopItem> stops = RSStopItem.GetRSStopItemsInIntervalList(
                          producingUnitPowerSourceData[i].ProducingUnit,
                          startDate,
                          endDate,
                          0,
                          false,
                          true,
                          false,
                          false,
                          false);

                List<StopDataItem> stopData = new List<StopDataItem>();

                Series<DateTime, double> source = CreateTimeSerie(producingUnitPowerSourceData[i].KiloWattHourValues);

                foreach (RSStopItem rsStopItem in stops)
                {
                    StopDataItem stopDataItem = new StopDataItem
                    {
                        Start = rsStopItem.IntervalStart,
                        End = rsStopItem.IntervalEnd,
                        Duration = rsStopItem.Duration,
                        StopCodeColor = rsStopItem.StopReasonColor,
                        StopCodeName = rsStopItem.StopReasonCaption
                    };

                    // Between keeps samples whose keys lie from the stop start to its end, both
                    // ends included.
                    Series<DateTime, double> workSer = source.Between(rsStopItem.IntervalStart, rsStopItem.IntervalEnd);
                    double kWhW = workSer.Sum();
                    // Series multiplication pairs values only at keys present in both series.
                    // The factor and price series are aligned to the energy samples and
                    // forward-filled first, like the cost figures above.
                    Series<DateTime, double> co2eFactorW = Frame.FromColumns(new[] { workSer, co2efactorsSerie[producingUnitPowerSourceData[i].EnergyType] }).GetColumn<double>(1).FillMissing(Direction.Forward).FillMissing(0.0);
                    // Here the forward fill runs after the join, so each energy sample takes the
                    // latest earlier price, and 0 if there is none. Example: price 0.5 keyed 08:00
                    // and a 09:00 sample of 2 kWh cost 1.
                    Series<DateTime, double> priceW = Frame.FromColumns(new[] { workSer, priceSerie[producingUnitPowerSourceData[i].EnergyType] }).GetColumn<double>(1).FillMissing(Direction.Forward).FillMissing(0.0);
                    double CO2eW = (co2eFactorW * workSer).Sum();
                    double costW = (priceW * workSer).Sum();

                    // A NaN sum is stored as 0 so that it cannot spread into the running and
                    // grouped totals.
                    stopDataItem.kWh = double.IsNaN(kWhW) ? 0.0 : kWhW;
                    stopDataItem.Emisson = double.IsNaN(CO2eW) ? 0.0 : CO2eW;
                    stopDataItem.Cost = double.IsNaN(costW) ? 0.0 : costW;

                    stopkwh += stopDataItem.kWh;
                    stopCO2 += stopDataItem.Emisson;
                    stopCost += stopDataItem.Cost;

                    stopData.Add(stopDataItem);
                }

                // The waste totals are the sums over all of this source's stops.
                producingUnitPowerSourceData[i].WasteTotalkWh = stopkwh;
                producingUnitPowerSourceData[i].WasteTotalCost = stopCost;
                producingUnitPowerSourceData[i].WasteTotalCO2e = stopCO2;
                // Stops are merged by reason caption: energy, cost, emission and duration are
                // summed, the first stop's colour is kept, and the largest kWh comes first.
                producingUnitPowerSourceData[i].StopData = stopData.GroupBy(x => x.StopCodeName).Select(x => new StopDataItem
                {
                    StopCodeName = x.Key,
                    StopCodeColor = x.First().StopCodeColor,
                    kWh = x.Sum(y => y.kWh),
                    Cost = x.Sum(y => y.Cost),
                    Emisson = x.Sum(y => y.Emisson),
                    Duration = x.Sum(y => y.Duration)
                }).OrderByDescending(x => x.kWh).ToList();
            }

            // Merges the StopData lists of the data.ProducingUnitData entries by reason caption,
            // summing the figures and sorting by kWh in the same way as above.
            data.TotalStopData = data.ProducingUnitData.SelectMany(g => g.StopData).GroupBy(x => x.StopCodeName).Select(x => new StopDataItem
            {
                StopCodeName = x.Key,
                StopCodeColor = x.First().StopCodeColor,
                kWh = x.Sum(y => y.kWh),
                Cost = x.Sum(y => y.Cost),
                Emisson = x.Sum(y => y.Emisson),
                Duration = x.Sum(y => y.Duration)
            }).OrderByDescending(x => x.kWh).ToList();
        }

        #endregion
    }
}
