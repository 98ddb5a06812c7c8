/*
 * Fetches power readings from InfluxDB for a set of power sources and turns them into
 * ProducingUnitPowerData entries added to the shared powerSourceData collection.
 * LoadLatestWattData asks for the newest Power/Data point of each series and scales it by the
 * source's Distribution divided by 1000. LoadAndCalcWattHourData asks for windowed integrals
 * between two dates, converted to kilowatt-hours, and scales them by Distribution unchanged. Both
 * methods match each result series to a source by comparing the series' Metric tag with the
 * source's WattSerie ID. Both log and swallow any exception, so entries added before a failure
 * stay in powerSourceData.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Calculate the power from influxDB data
    /// </summary>
    public partial class PowerCalculator : IPowerCalculator
    {
        #region methods
        #region private methods

        /// <summary>        
        /// Load latest data from influx and calulate the current power
        /// </summary>
        private void LoadLatestWattData(IEnumerable<IRSProxyItem> powerSources)
        {
            try
            {
                // The {0} placeholder receives the installation ID as the bucket name;
                // range(start: 0) covers all stored data, so last() yields the newest point of
                // each series.
                var query = "from(bucket: \"{0}\")\n" +
                        "|> range(start: 0)\n" +
                        "|> filter(fn: (r) => r._measurement == \"Power\")\n" +
                        "|> filter(fn: (r) => r._field == \"Data\")\n" +
                        "|> last()";

                var fullquery = string.Format(query, (object)environment.Installation.InstallationID);
                var wattData = LoadAndDeserializeData(fullquery);

                // Sources are handled as dynamic, so WattSerie, Distribution and the other members
                // are resolved at run time; a missing member throws and ends the whole load
                // through the catch.
                foreach (dynamic ps in powerSources)
                {
                    var wattSerie = ps.WattSerie;
                    // Only the series tagged with the source's watt metric belong to it.
                    foreach (var serres in wattData.Where(_ => _ != null && _.Tags.ContainsKey("Metric") && _.Tags["Metric"] == wattSerie.ID.ToString()))
                    {
                        // For example, a Distribution of 500.0 gives a factor of 0.5 applied to
                        // every watt value.
                        double distributionFactor = ps.Distribution / 1000;

                        var data = new ProducingUnitPowerData
                        {
                            ProducingUnit = ps.ProducingUnit,
                            PowerSource = ps.ID
                        };
                        foreach (DataLogValue d in serres.Values)
                        {
                            data.WattValues.Add(new DataLogValue(d.Time, d.Value * distributionFactor));
                        }
                        data.WattThreshold = ps.WattThreshold;
                        data.EnergyType = ps.EnergyType?.ID;
                        // One entry is added per matching series, so a source with several
                        // matching series produces several entries.
                        powerSourceData.Add(data);
                    }
                }
            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, nameof(LoadLatestWattData));
            }
        }

        /// <summary>
        /// Load data from influx and calculate the power from the iometric
        /// </summary>
        private void LoadAndCalcWattHourData(DateTime startDate, DateTime endDate, IEnumerable<IRSProxyItem> powerSources, TimeSpan groupByTime)
        {
            try
            {

                // With no sources the method returns before any query is built, since joining zero
                // conditions would leave an empty filter body.
                if (powerSources.Count() == 0)
                {
                    return;
                }

                // Builds one OR-ed metric condition per source, on the Metric tag that every
                // measure carries.
                var measurementFilter = string.Join(" or ", powerSources.Cast<dynamic>().Select(_ => "r.Metric == \"" + _.WattSerie.ID + "\""));

                // integral with a unit equal to the window length makes each window's value the
                // average watts over that window.
                var historicalWatt =
                    string.Format("from(bucket: \"{0}\")\n", (object)environment.Installation.InstallationID) +
                    "|> range(start: " + GetUTCString(startDate) + ", stop: " + GetUTCString(endDate) + ")\n" +
                    "|> filter(fn: (r) => r._measurement == \"Power\")\n" +
                    "|> filter(fn: (r) => r._field == \"Data\")\n" +
                    "|> filter(fn: (r) => " + measurementFilter + ")\n" +
                    $"|> aggregateWindow(every: {(int)groupByTime.TotalMinutes}m, fn: (tables=<-, column) =>\n" +
                    $"tables\n" +
                    $"|> integral(unit: {(int)groupByTime.TotalMinutes}m)\n";
                var totalminutes = (int)groupByTime.TotalMinutes;
                var totalseconds = totalminutes * 60;
                // Dividing the average watts by this turns them into kilowatt-hours: a 60-minute
                // window gives 3600000 / 3600 = 1000, and a 15-minute window gives 3600000 / 900 =
                // 4000. A groupByTime under one minute makes totalseconds zero, so this division
                // throws and the catch logs it.
                var seconddiv = 3600000 / totalseconds;
                // The map runs inside the aggregateWindow function; the last parenthesis closes
                // aggregateWindow itself.
                historicalWatt += $"|> map(fn: (r) => ({{ r with _value: r._value / {seconddiv}.0}})))\n";

                var wattData = LoadAndDeserializeData(historicalWatt);

                foreach (dynamic ps in powerSources)
                {
                    var wattSerie = ps.WattSerie;
                    foreach (var serres in wattData.Where(_ => _ != null && _.Tags.ContainsKey("Metric") && _.Tags["Metric"] == wattSerie.ID.ToString()))
                    {
                        if (serres != null)
                        {
                            // Unlike the latest-watt path, Distribution is used without dividing
                            // by 1000.
                            double distributionFactor = ps.Distribution;

                            var data = new ProducingUnitPowerData
                            {
                                ProducingUnit = ps.ProducingUnit,
                                PowerSource = ps.ID
                            };
                            foreach (DataLogValue d in serres.Values)
                            {
                                // Each point keeps its window timestamp; only the kilowatt-hour
                                // value is scaled.
                                data.KiloWattHourValues.Add(new DataLogValue(d.Time, d.Value * distributionFactor));
                            }

                            data.WattHourThreshold = ps.WattHourThreshold;
                            data.EnergyType = ps.EnergyType?.ID;
                            powerSourceData.Add(data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, nameof(LoadAndCalcWattHourData));
            }

        }

        #endregion
        #endregion
    }
}
