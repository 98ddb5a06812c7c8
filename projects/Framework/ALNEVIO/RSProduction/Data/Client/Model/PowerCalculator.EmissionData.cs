/*
 * Builds a per-energy-type CO2e factor series and stores it in the shared co2efactorsSerie
 * dictionary under the energy type's ID. Factors come first from the model's CO2e items for that
 * energy type. Only when there are none and the energy type has the hard-coded ID are factors
 * loaded from the RSProductionEnergyCommon bucket, filtered by the configured emission country.
 * For that hard-coded ID, the series' mean and its points are also copied into data. Any exception
 * is logged instead of being rethrown.
 */
using Deedle;
using ALNEVIO.RSProduction.Data;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        void LoadEmissionData(DateTime startDate, DateTime endDate, TimeSpan groupByPeriod, IRSProxyItem energyType)
        {
            try
            {
                // Each item is reduced to the calendar day of its date, so the local factors are
                // at most daily, sorted ascending for cropping and series creation.
                var emissionData = environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.CO2e, true).Cast<dynamic>().Where(x => x.EnergyType.ID == energyType.ID).Select(x => new DataLogValue(x.Date.Date, x.Value)).OrderBy(x => x.Time).ToList();

                // Local items win whenever any exist; the remote query is reached only for the
                // hard-coded energy type with no local items.
                if (emissionData.Count() > 0 || energyType.ID != new Guid("c8752320-5917-4710-be3b-2f70b551e33c"))
                {
                    // The list is cropped to the requested window, turned into a series and
                    // resampled to groupByPeriod, with ExactOrSmaller carrying the last known
                    // factor forward into each period.
                    var timeSerie = ResampleToTimePeriod(CreateTimeSerie(CropListToStartAndEnd(startDate, endDate, emissionData)), groupByPeriod, Lookup.ExactOrSmaller);

                    co2efactorsSerie.Add(energyType.ID, timeSerie);

                    if (energyType.ID == new Guid("c8752320-5917-4710-be3b-2f70b551e33c"))
                    {
                        data.AverageCO2eFactor = co2efactorsSerie[energyType.ID].Mean();
                        data.EmissonValues = ConvertToDataLogList(co2efactorsSerie[energyType.ID]);
                    }
                }
                else
                {
                    try
                    {
                        // Without an emission location no series is added for this energy type,
                        // and data is left unchanged.
                        if (environment.Settings.EnergySettings.EmissionLocation == null)
                        {
                            return;
                        }

                        string countryName = environment.Settings.EnergySettings.EmissionLocation.CountryName;
                        // Backslashes are escaped before quotes so that the backslash added for a
                        // quote is not itself doubled; a null name ends up as an empty string
                        // inside the query.
                        countryName = countryName?.Replace("\\", "\\\\").Replace("\"", "\\\"");

                        // The range is widened by one hour on both sides, and values are averaged
                        // into hourly buckets with empty hours dropped.
                        string query = "from(bucket: \"RSProductionEnergyCommon\")\n|> range(start: " + GetUTCString(startDate.AddHours(-1)) + ", stop: " + GetUTCString(endDate.AddHours(1)) + ")\n" +
"|> filter(fn: (r) => r._measurement == \"CO2e\")\n|> filter(fn: (r) => r._field == \"Data\")\n|> filter(fn: (r) => r.CountryName == \"" + countryName + "\")\n|> aggregateWindow(every: 1h, fn: mean, createEmpty: false)";

                        var datalog = LoadAndDeserializeData(query);

                        // Query the last days before the current start date to get the last CO2 factor before the window. It will be used for the trend extending.
                        string lastEmissonBeforeWindowQuery = "from(bucket: \"RSProductionEnergyCommon\")\n|> range(start: " + GetUTCString(startDate.AddDays(-daysToLookBack)) + ", stop: " + GetUTCString(startDate) + ")\n" +
"|> filter(fn: (r) => r._measurement == \"CO2e\")\n|> filter(fn: (r) => r._field == \"Data\")\n|> filter(fn: (r) => r.CountryName == \"" + countryName + "\")|> last()";

                        var lastEmissonBeforeWindowQueryResult = LoadAndDeserializeData(lastEmissonBeforeWindowQuery);

                        // Only the first returned series is read, and its first value is taken as
                        // the factor before the window; with no data it falls back to 0.
                        if (lastEmissonBeforeWindowQueryResult.FirstOrDefault() != null && lastEmissonBeforeWindowQueryResult.FirstOrDefault().Values.Count() > 0)
                        {
                            lastEmissonBeforeWindow = lastEmissonBeforeWindowQueryResult.FirstOrDefault().Values.FirstOrDefault().Value;
                        }
                        else
                        {
                            lastEmissonBeforeWindow = 0;
                        }

                        if(datalog.Count > 0)
                        {
                            // If the last hourly point is, for example, 22:00 and endDate is
                            // 23:59, a copy of the 22:00 value is added at 23:59 so the series
                            // reaches the end of the window.
                            if (datalog[0].Values.Last().Time < endDate)
                            {
                                List<DataLogValue> updatedList = new List<DataLogValue>(datalog[0].Values);
                                updatedList.Add(new DataLogValue(endDate, datalog[0].Values.Last().Value));
                                co2efactorsSerie.Add(energyType.ID, ResampleToTimePeriod(CreateTimeSerie(updatedList), groupByPeriod, Lookup.ExactOrSmaller));
                            }
                            else
                            {
                                co2efactorsSerie.Add(energyType.ID, ResampleToTimePeriod(CreateTimeSerie(datalog[0].Values), groupByPeriod, Lookup.ExactOrSmaller));
                            }
                        }
                        else
                        {
                            // With no remote data, a series built from CreateEmptyList over the
                            // window is still stored, so the energy type always gets an entry
                            // here.
                            co2efactorsSerie.Add(energyType.ID, ResampleToTimePeriod(CreateTimeSerie(CreateEmptyList(startDate, endDate)), groupByPeriod, Lookup.ExactOrSmaller));
                        }
                        
                        // kg / kWh / 1000 = tonnes CO2e
                        co2efactorsSerie[energyType.ID] = co2efactorsSerie[energyType.ID] / 1000d;
                        // The mean and the points are taken after the division by 1000.
                        data.AverageCO2eFactor = co2efactorsSerie[energyType.ID].Mean();
                        data.EmissonValues = ConvertToDataLogList(co2efactorsSerie[energyType.ID]);
                    }
                    catch (Exception ex)
                    {
                        log.UnhandledException(ex, "LoadEmissionData");
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer handler also covers the local-data branch and the dictionary insert
                // there.
                log.UnhandledException(ex, "LoadEmissionData");
            }
        }
    }
}
