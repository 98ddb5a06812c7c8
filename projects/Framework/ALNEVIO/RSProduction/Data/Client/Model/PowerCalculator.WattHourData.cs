/*
 * Loads energy readings for the given power sources over a date range and appends scaled
 * per-source series to the shared powerSourceData list. It builds one Flux query covering every
 * source's watt-hour series, runs it through LoadAndDeserializeData, then splits the results per
 * source by the Metric tag. Each value is multiplied by the source's Distribution and a unit
 * factor. Any exception is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        private void LoadWattHourData(DateTime startDate, DateTime endDate, IEnumerable<IRSProxyItem> powerSources, TimeSpan groupByTime)
        {
            try
            {
                // With no sources there is nothing to filter on, so the method returns and
                // powerSourceData is left unchanged.
                if (powerSources.Count() == 0)
                {
                    return;
                }

                // Convert power sources list to a list of metrics
                string metricList = String.Join(" or ", powerSources.Cast<dynamic>().Select(x => string.Format("r.Metric == \"{0}\"\n", x.WattHourSerie.ID.ToString())));

                // Fractional minutes are truncated, so a 90-second grouping becomes "every: 1m".
                int groupByMinutes = (int)groupByTime.TotalMinutes;
                // Query Influx lake with filtered list of power sources
                string query = string.Format("from(bucket: \"{0}\")\n", ((dynamic)environment.Installation).InstallationID) +
                    "|> range(start: " + GetUTCString(startDate) + ", stop: " + GetUTCString(endDate) + ")\n" +
                    "|> filter(fn: (r) => r._measurement == \"Energy\")\n" +
                    "|> filter(fn: (r) => r._field == \"Data\")\n" +
                    "|> filter(fn: (r) => " + metricList + ")\n" +
                    string.Format("|> aggregateWindow(every: {0}m, fn: sum, createEmpty: false)", groupByMinutes);

                // A single query serves all sources, and the loop below separates the rows by
                // metric.
                List<DataLogResult> result = LoadAndDeserializeData(query);

                foreach (dynamic powerSource in powerSources)
                {
                    // The members are bound at runtime, so a missing member throws and is handled
                    // by the catch below.
                    dynamic wattHourSerie = powerSource.WattHourSerie;

                    // Filter using powerSource.WH.ID
                    IEnumerable<DataLogResult> filteredList = result.
                        Where(x => x.Tags.ContainsKey("Metric")
                            && x.Tags["Metric"] == wattHourSerie.ID.ToString());

                    // Calculate multiplication: use the unit of measurement of the watt hour serie to multiply with 0.001 to get kilo watt hour
                    double unitOfMeasurement = 1;
                    if (wattHourSerie.PhysicalUnit != null)
                    {
                        // Only this fixed physical unit ID changes the factor; a null or different
                        // unit keeps it at 1.
                        if (wattHourSerie.PhysicalUnit.ID == new Guid("b234bc74-d06f-4ad7-8177-38f5cff85ba1"))
                        {
                            unitOfMeasurement = 0.001;
                        }
                    }
                    // Check if data has been returned?
                    foreach (DataLogResult dataLogResult in filteredList)
                    {
                        // kWh = value * powerSource.Distribution * unitOfMeasurement
                        if (dataLogResult != null)
                        {
                            // For example, a Distribution of 0.5 with the 0.001 factor gives
                            // 0.0005, so a value of 2000 becomes 1.0.
                            double multiplication = (double)(powerSource.Distribution * unitOfMeasurement);
                            ProducingUnitPowerData powerSourceValues = new ProducingUnitPowerData
                            {
                                ProducingUnit = powerSource.ProducingUnit,
                                PowerSource = powerSource.ID,
                                WattHourThreshold = powerSource.WattHourThreshold,
                                EnergyType = powerSource.EnergyType?.ID
                            };
                            foreach (DataLogValue value in dataLogResult.Values)
                            {
                                powerSourceValues.KiloWattHourValues.Add(new DataLogValue(value.Time, value.Value * multiplication));
                            }
                            // Each matching result series adds its own entry, so one source can
                            // contribute several entries.
                            powerSourceData.Add(powerSourceValues);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries added before the failure remain in powerSourceData.
                log.UnhandledException(ex, "LoadWattHourData");
            }
        }
    }
}
