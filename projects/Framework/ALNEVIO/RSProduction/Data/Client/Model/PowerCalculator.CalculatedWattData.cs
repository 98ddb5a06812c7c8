/*
 * Turns energy totals from a Flux time-series query into per-minute power values for each power
 * source, as part of PowerCalculator. One query fetches every source's watt-hour series, summed
 * into windows of groupByTime, and each returned series is matched back to its source by its
 * "Metric" tag. Each window sum is averaged over the gap to the previous timestamp, scaled, and
 * appended to the shared powerSourceData list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        private void LoadAndCalcWattData(DateTime startDate, DateTime endDate, IEnumerable<IRSProxyItem> powerSources, TimeSpan groupByTime)
        {
            try 
            {
                if (powerSources.Count() == 0)
                    return;
                // Builds one or-chained filter for all sources, e.g. two series give r.Metric ==
                // "A" or r.Metric == "B"; the dynamic cast resolves WattHourSerie at runtime.
                var energyIds = string.Join(" or ", powerSources.Cast<dynamic>().Select(ps => $"r.Metric == \"{ ps.WattHourSerie.ID }\""));
                // Truncates to whole minutes, so 90 seconds becomes 1m.
                int groupByMinutes = (int)groupByTime.TotalMinutes;

                //Calculate conversion factors from Wh.
                double conversionFactor = 1; //the unit is kWh
                string query = $"from(bucket: \"{environment.Installation.InstallationID}\")\n" +
                    $"|> range(start: {GetUTCString(startDate)}, stop: {GetUTCString(endDate)})\n" +
                    $"|> filter(fn: (r) => r._measurement == \"Energy\")\n" +
                    $"|> filter(fn: (r) => r._field == \"Data\")\n" +
                    $"|> filter(fn: (r) => { energyIds })\n" +
                    $"|> aggregateWindow(every: {groupByMinutes}m, fn: sum, createEmpty: false)";

                List<DataLogResult> dataLogResults = LoadAndDeserializeData(query);

                foreach (dynamic powerSource in powerSources)
                {
                    var wattHourSerie = powerSource.WattHourSerie;
                    // A source with no matching series adds nothing; several matching series each
                    // add their own entry.
                    foreach (var series in dataLogResults.Where(d => d != null && d.Tags.ContainsKey("Metric") && d.Tags["Metric"] == wattHourSerie.ID.ToString()))
                    {
                        if (series == null)
                            continue;

                        ProducingUnitPowerData producingUnitPowerData = new ProducingUnitPowerData()
                        {
                            ProducingUnit = powerSource.ProducingUnit,
                            PowerSource = powerSource.ID
                        };

                        //get list of DataLogValue 
                        var dataSerieValues = series.Values.ToList();

                        // Reset for each series so one source's unit factor does not carry over to
                        // the next.
                        conversionFactor = 1;
                        if (wattHourSerie.PhysicalUnit != null &&
                            wattHourSerie.PhysicalUnit.ID == new Guid("b234bc74-d06f-4ad7-8177-38f5cff85ba1"))
                        {
                            // Only this one physical unit ID is scaled; every other unit keeps
                            // factor 1.
                            conversionFactor = 0.001; //the unit is kWh
                        }

                        // For example, Distribution 0.5 with factor 0.001 gives 0.0005.
                        double factorCalculator = powerSource.Distribution * conversionFactor;

                        // hour by hour
                        for (int i = 0; i < dataSerieValues.Count() - 1; i++)
                        {
                            // The value at i+1 is the window sum ending at that timestamp, so the
                            // first value is never used and fewer than two values add nothing.
                            TimeSpan timeDifference = dataSerieValues[i + 1].Time - dataSerieValues[i].Time;
                            // Average power over the gap, e.g. 500 over 15 minutes gives 500 /
                            // 0.25 = 2000.
                            var wattConversion = dataSerieValues[i + 1].Value / timeDifference.TotalHours;
                            // minute by minute
                            for (int j = 0; j < timeDifference.TotalMinutes; j++)
                            {
                                producingUnitPowerData.WattValues.Add(new DataLogValue
                                    (dataSerieValues[i].Time.AddMinutes(j),
                                    wattConversion * factorCalculator));
                            }
                        }
                        producingUnitPowerData.WattThreshold = powerSource.WattThreshold;
                        producingUnitPowerData.EnergyType = powerSource.EnergyType?.ID;
                        powerSourceData.Add(producingUnitPowerData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and returns; entries already added to powerSourceData stay.
                log.UnhandledException(ex, nameof(LoadAndCalcWattData));
            }
        }
    }
}
