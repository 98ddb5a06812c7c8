/*
 * Queries the installation's power measurements over a date range, bucketed into time windows
 * keeping each window's maximum, and turns them into per-source power data. Each matching series
 * is scaled by its source's distribution factor, tagged with producing unit, threshold and energy
 * type, and appended to the shared powerSourceData collection.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model {
    public partial class PowerCalculator : IPowerCalculator {

        #region Méthodes - Chargement des données
        // Charger les données
        private void LoadWattData(DateTime startDate, DateTime endDate, IEnumerable<IRSProxyItem> powerSources, TimeSpan groupByTime) {
            // Any failure stops loading, but entries added before it stay in powerSourceData.
            try {
              
                // Fractional minutes are truncated, so a 15-minute span gives "15m" and 90 seconds
                // gives "1m".
                int groupByMinute = (int)groupByTime.TotalMinutes;

                // Une requête FLUX vers notre DB
                string sqlWatt = $@"from(bucket: ""{environment.Installation.InstallationID}"")
|> range(start: {GetUTCString(startDate)}, stop: {GetUTCString(endDate)})
|> filter(fn: (r) => r._measurement == ""Power"")
|> filter(fn: (r) => r._field == ""Data"")
|> aggregateWindow(every: {groupByMinute}m, fn: max, createEmpty: false)";

                // Every power source below is matched against this single result set.
                var wattResults = LoadAndDeserializeData(sqlWatt);

                //  La requête mappe les résultats avec le powersource
                foreach (dynamic powerSource in powerSources) {
                    var source = powerSource.WattSerie;

                    // One entry is created per result series whose Name equals the source's
                    // WattSerie, so duplicate names give duplicate entries.
                    foreach (var data in wattResults.Where((p) => p.Name == source)) {

                        // La production des puissances
                        // dans cette boucle il calcul les puissances réel de la production d'énergie
                        // la 1000 est pour convertir la répartition en kW
                        var distributionKW = (double)(powerSource.Distribution / 1000);

                        // usine
                        ProducingUnitPowerData powerData = new ProducingUnitPowerData() {
                            ProducingUnit = powerSource.ProducingUnit,
                            PowerSource = powerSource.ID
                        };

                        foreach (var v in data.Values) {
                            // Example: a Distribution of 500 gives a factor of 0.5, so a raw 2000
                            // is stored as 1000.
                            powerData.WattValues.Add(new DataLogValue(v.Time, v.Value * distributionKW));
                        }

                        // la dernière watt
                        if (powerData.WattValues.Any()) {
                            // Picks the scaled value with the latest timestamp, not the last one
                            // added.
                            powerData.LastWatt = powerData.WattValues.OrderBy((v) => v.Time).Last().Value;
                        }

                        // l'enregistrement de seuil
                        powerData.WattThreshold = (double)powerSource.WattThreshold;

                        // type d'énergie
                        powerData.EnergyType = powerSource.EnergyType?.ID;

                        powerSourceData.Add(powerData);
                    }
                }
            } catch (Exception x) {
                // The exception is logged and not rethrown, so callers are not told about it.
                log.UnhandledException(x, "LoadWattData"); 
            }
        }
        #endregion

    }
}
