/*
 * Builds the price series for one energy type over a period and stores it by energy type ID.
 * Stored price items are filtered by type, reduced to daily values, cropped and resampled to the
 * grouping period. For fixed pricing or any type other than the one hard-coded ID, that series is
 * kept as is. Otherwise hourly spot prices are read from a Flux time-series bucket and added on
 * top. When the hard-coded ID is stored, the average cost and cost list on data are also set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Deedle;
using Microsoft.Win32;
using Newtonsoft.Json;

using DataRepositoryShared;

using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
        /**
         * PowerCalculator contains logic and values for calculating
         * electricity consumption.
         * 
         **/

        /// <summary>
        /// Loads price data for a specified period and electricity type.
        /// </summary>
        /// <param name="startDate">The start date of the period.</param>
        /// <param name="endDate">The end date of the period.</param>
        /// <param name="groupByPeriod">The time period to group the data by.</param>
        /// <param name="energyType">The type of electricity.</param>
        private void LoadPriceData(DateTime startDate, DateTime endDate, TimeSpan groupByPeriod, IRSProxyItem energyType)
        {
            try
            {
                // Item dates are cut to midnight, so each stored price counts for a whole day;
                // sorting by time puts the list in order for cropping and for Last below.
                var valueList = (from x in environment.Model.GetItems(RSEntityTypes.ElectricityPrice, true).Cast<dynamic>()
                                 where x.EnergyType.ID == energyType.ID
                                 select new DataLogValue(x.Date.Date, x.Price)).OrderBy(x => x.Time).ToList();

                // ExactOrSmaller carries the latest earlier price into each resampled slot, so a
                // daily price fills every slot of that day.
                Series<DateTime, double> priceSeriesElprisenLigenu = ResampleToTimePeriod(CreateTimeSerie(CropListToStartAndEnd(startDate, endDate, valueList)), groupByPeriod, Lookup.ExactOrSmaller);

                DateTime startDateResult = startDate.Date;
                // If no price exists in the look-back window, Last throws and the outer catch logs
                // it, so nothing is stored for this energy type.
                double lastValue = CropListToStartAndEnd(startDateResult.AddDays(-daysToLookBack), startDate.Date, valueList).Last().Value;


                // Only the hard-coded ID with fixed pricing turned off takes the spot-price path;
                // every other combination keeps the stored prices alone.
                if (environment.Settings.EnergySettings.UseFixedPrice || (energyType.ID != new Guid("c8752320-5917-4710-be3b-2f70b551e33c")))
                {
                    priceSerie.Add(energyType.ID, (priceSeriesElprisenLigenu));
                    // Other energy types only get a series; the cost figures on data are set for
                    // the hard-coded ID alone.
                    if (energyType.ID == new Guid("c8752320-5917-4710-be3b-2f70b551e33c"))
                    {
                        data.AverageCost = priceSerie[energyType.ID].Mean();
                        data.CostValues = ConvertToDataLogList(priceSerie[energyType.ID]);
                    }
                }
                else
                {
                    try
                    {
                        if (environment.Settings.EnergySettings.EmissionLocation == null)
                        {
                            // Without an emission location, no series is stored and the cost
                            // figures are left unchanged.
                            return;
                        }

                        var shortName = environment.Settings.EnergySettings.PriceCurrency.ShortName;
                        var deliveryArea = environment.Settings.EnergySettings.ElectricityDeliveryArea.DeliveryArea;

                        // The range is widened by one hour on each side so the hourly windows at
                        // both ends are complete; createEmpty false leaves out hours with no data.
                        var query = "from(bucket: \"RSProductionEnergyCommon\")\n" +
                            "|> range(start: " + GetUTCString(startDate.AddHours( -1)) + ", stop: " + GetUTCString(endDate.AddHours(1)) + ")\n " +
                            "|> filter(fn: (r) => r._measurement == \"Price\")\n " +
                            "|> filter(fn: (r) => r._field == \"Data\")\n" +
                            String.Format("|> filter(fn: (r) => r.Currency == \"{0}\")",EscapeFluxString(shortName)) +
                            String.Format("|> filter(fn: (r) => r.DeliveryArea == \"{0}\")\n",EscapeFluxString(deliveryArea)) +
                            "|> aggregateWindow(every: 1h, fn: mean, createEmpty: false)";

                        List<DataLogResult> resultset = this.LoadAndDeserializeData(query);


                        // This query looks only at the look-back window before startDate, and
                        // last() returns the final point there.
                        string queryLastPrice = "from(bucket: \"RSProductionEnergyCommon\")\n" +
                            "|> range(start: " + GetUTCString(startDate.AddDays(-daysToLookBack)) + ", stop: " + GetUTCString(startDate) + ")\n" +
                            "|> filter(fn: (r) => r._measurement == \"Price\")\n" +
                            "|> filter(fn: (r) => r._field == \"Data\")\n" +
                            String.Format("|> filter(fn: (r) => r.Currency == \"{0}\")",EscapeFluxString(shortName)) +
                            String.Format("|> filter(fn: (r) => r.DeliveryArea == \"{0}\")",EscapeFluxString(deliveryArea)) +
                            "|> last()";

                        DataLogResult lastPrice = this.LoadAndDeserializeData(queryLastPrice).FirstOrDefault();
                        if (lastPrice != null && lastPrice.Values.Count() > 0) {
                            // The value replaces what the field already holds, so it always
                            // reflects the latest price.
                            lastPriceBeforeWindow = lastPrice.Values.FirstOrDefault().Value;
                        }


                        if (resultset.Count > 0)
                        {
                            // Between trims the widened query range back to startDate through
                            // endDate after resampling.
                            spotPriceSerie = ResampleToTimePeriod(CreateTimeSerie(resultset[0].Values), groupByPeriod, Lookup.ExactOrSmaller).Between(startDate, endDate);
                        }
                        else
                        {
                            // With no spot data, a series built from an empty list over the period
                            // is used, so the addition below still has a series to work with.
                            spotPriceSerie = ResampleToTimePeriod(CreateTimeSerie(CreateEmptyList(startDate, endDate)), groupByPeriod, Lookup.ExactOrSmaller).Between(startDate, endDate);
                        }

                        // Deedle adds the two series point by point, matching them on their time
                        // keys, so the spot price and the stored price are summed for each slot.
                        priceSerie[energyType.ID] = spotPriceSerie + priceSeriesElprisenLigenu;

                        data.AverageCost = priceSerie[energyType.ID].Mean();
                        data.CostValues = ConvertToDataLogList(priceSerie[energyType.ID]);
                    }
                    catch (Exception err)
                    {
                        log.UnhandledException(err, "LoadPriceData");
                    }
                }
            }
            catch (Exception err)
            {
                log.UnhandledException(err, "LoadPriceData");
            }
        }

        /// <summary>
        /// Escapes a value for use inside a Flux string literal.
        /// </summary>
        private static string EscapeFluxString(object value)
        {
            // Backslashes are doubled before quotes are escaped; in the other order, the backslash
            // added for a quote would be doubled again. For example, a"b becomes a\"b.
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
