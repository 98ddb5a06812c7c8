/*
 * Loads stop and status data for every producing unit over a date range and rolls it up into
 * totals. A background task per unit builds OEE intervals for the range and adds up kWh, CO2e and
 * cost inside each one. It then sorts each interval into a coloured status timeline entry and, for
 * stops, a stop item. Stop items are grouped by stop code name per unit, and again across all
 * units once every task has finished. Production totals come from the totals already in data minus
 * this waste.
 */
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using Deedle;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
		private void LoadProductionIntervals(DateTime startDate, DateTime endDate)
		{
			// One task per unit; every slot is filled by the loop, because Task.WaitAll needs a
			// full array.
			System.Threading.Tasks.Task[] tasks = new Task[producingUnitPowerSourceData.Count];
			int i = 0;
			foreach (var producingUnitData in producingUnitPowerSourceData)
			{
				// The lambda captures the foreach variable, which is new on each pass, so each
				// task writes only to its own unit's data. All tasks read the shared series and
				// brushes at once.
				tasks[i++] = Task.Run(() =>
				{
					var kwh = CreateTimeSerie(producingUnitData.KiloWattHourValues);

					var intervalStops = new List<StopDataItem>();

					ProductionDataInterval productionInterval = new ProductionDataInterval
					{
						ProducingUnit = producingUnitData.ProducingUnit,
						IntervalStart = startDate,
						IntervalEnd = endDate
					};

					// One interval spanning the whole range is passed, so the generated OEE
					// intervals cover startDate to endDate.
					var preparedData = PreparedProductionDataItem.PrepareDataUsingReportModel(producingUnitData.ProducingUnit, new List<ProductionDataInterval> { productionInterval }, environment.Model, environment.Model.ReportModel, true, false);
					List<PreparedIntervalDataItem> intervals = RSOEEIntervalGenerator.GenerateOEEIntervals(preparedData, startDate, endDate);

					producingUnitData.OEEIntervals = intervals;

					var productionStatusIntervals = new List<ProductionStatusInterval>();
					var statusBrush = idleStatusBrush;

					foreach (var interval in intervals)
					{
						statusBrush = idleStatusBrush;

						DateTime intervalEndOrMiddleOfCurve;
						// Deedle's Between includes both bounds. The end is pulled back 1 ms so a
						// sample stamped exactly at the end counts in the next interval; for
						// 08:00–08:15 a sample at 08:15 is left out. Ends at midnight keep their
						// full end.
						if (interval.IntervalEnd.Hour == 0 && interval.IntervalEnd.Minute == 0 && interval.IntervalEnd.Second == 0)
						{
							intervalEndOrMiddleOfCurve = interval.IntervalEnd;
						}
						else
						{
							intervalEndOrMiddleOfCurve = interval.IntervalEnd.AddMilliseconds(-1);
						}
						var kwhIntervalData = kwh.Between(interval.IntervalStart, intervalEndOrMiddleOfCurve);
						var co2eIntervalData = co2efactorsSerie[producingUnitData.EnergyType].Between(interval.IntervalStart, interval.IntervalEnd);
						var priceIntervalData = priceSerie[producingUnitData.EnergyType].Between(interval.IntervalStart, interval.IntervalEnd);

						// When no kWh sample falls inside the interval, the last sample before its
						// start is scaled by the interval length in minutes; e.g. 2.0 at a 90 s
						// interval gives 2.0 * 90 / 60 = 3.0. The interval stays empty if no
						// sample exists before the start.
						if (kwhIntervalData.IsEmpty && !kwh.Before(interval.IntervalStart).IsEmpty)
						{
							// The CO2e and price lookups below index this exact key, so those
							// series need an entry at the same timestamp as the kWh sample.
							var keyContainedInVal = kwh.Before(interval.IntervalStart).LastKey();

							var tmp = (kwh[keyContainedInVal] * (interval.IntervalEnd - interval.IntervalStart).TotalSeconds) / 60;

							kwhIntervalData = new Series<DateTime, double>(new[] { new KeyValuePair<DateTime, double>(keyContainedInVal, tmp) });
							// The CO2e factor and price are taken unscaled, since the products
							// below are taken against the already scaled kWh.
							co2eIntervalData = new Series<DateTime, double>(new[] {

								new KeyValuePair<DateTime, double>(keyContainedInVal, co2efactorsSerie[producingUnitData.EnergyType][keyContainedInVal])});
							priceIntervalData = new Series<DateTime, double>(new[] { new KeyValuePair<DateTime, double>(keyContainedInVal, priceSerie[producingUnitData.EnergyType][keyContainedInVal])});
						}

						var sum = kwhIntervalData.Sum();
						// Series multiplication aligns on keys, and keys missing from either side
						// drop out of the sum. A kWh of 2.0 and a price of 0.3, both at 08:00, add
						// 0.6.
						var co2esum = (co2eIntervalData * kwhIntervalData).Sum();
						var pricesum = (priceIntervalData * kwhIntervalData).Sum();


						// A stop category takes precedence over work time, and work time over
						// schedule. Anything else keeps the idle brush set at the top of the loop.
						if (interval.Category != null)
						{
							statusBrush = stopStatusBrush;

							var stopinterval = new StopDataItem();
							stopinterval.Start = interval.IntervalStart;
							stopinterval.End = interval.IntervalEnd;
							stopinterval.Duration = (interval.IntervalEnd - interval.IntervalStart).TotalSeconds;
							var stopReason = interval.Category.StopReason;
							if (stopReason != null)
							{
								stopinterval.StopCodeColor = stopReason.Color;
								stopinterval.StopCodeName = stopReason.Caption;
							}
							else
							{
								// Stops without a reason all share this one localized name, so
								// they merge into one group when grouped by name.
								stopinterval.StopCodeColor = System.Windows.Media.Colors.Red;
								stopinterval.StopCodeName = environment.GetLanguageString("GENERAL_UNCATEGORIZED", true);
							}

							// NaN sums are stored as zero, so the group sums below stay numeric.
							stopinterval.kWh = double.IsNaN(sum) ? 0 : sum;
							stopinterval.Cost = double.IsNaN(pricesum) ? 0 : pricesum;
							stopinterval.Emisson = double.IsNaN(co2esum) ? 0 : co2esum;
							intervalStops.Add(stopinterval);
						}
						else if (interval.HasWorkTime)
						{
							statusBrush = productionStatusBrush;
						}
						else if (interval.HasSchedule)
						{
							statusBrush = scheduleStatusBrush;
						}

						var statusInterval = new ProductionStatusInterval();
						statusInterval.StatusColor = statusBrush;
						statusInterval.Start = interval.IntervalStart;
						// The bar ends 1 ms short of the interval end, just before the next
						// interval starts.
						statusInterval.End = interval.IntervalEnd.AddMilliseconds(-1);
						// NaN sums are shown as zero on the timeline, as they are in stop items.
						statusInterval.kWh = double.IsNaN(sum) ? 0 : sum;
						statusInterval.Emisson = double.IsNaN(co2esum) ? 0 : co2esum;
						statusInterval.Cost = double.IsNaN(pricesum) ? 0 : pricesum;
						productionStatusIntervals.Add(statusInterval);

					}



					// Per unit, stops with the same name become one item. It takes the colour of
					// the first, sums kWh, cost, emission and seconds, and counts the stops. Items
					// are ordered by kWh, highest first.
					producingUnitData.StopData = intervalStops.GroupBy(x => x.StopCodeName).Select(g => new StopDataItem
					{
						StopCodeName = g.Key,
						StopCodeColor = g.First().StopCodeColor,
						kWh = g.Sum(y => y.kWh),
						Cost = g.Sum(y => y.Cost),
						Emisson = g.Sum(y => y.Emisson),
						Duration = g.Sum(y => y.Duration),
						Count = g.Count()
					}).OrderByDescending(x => x.kWh).ToList();

					producingUnitData.ProductionStatusIntervals = productionStatusIntervals.OrderBy(x => x.Start).ToList();
					// Waste here is everything measured during stop intervals.
					producingUnitData.WasteTotalkWh = producingUnitData.StopData.Sum(x => x.kWh);
					producingUnitData.WasteTotalCost = producingUnitData.StopData.Sum(x => x.Cost);
					producingUnitData.WasteTotalCO2e = producingUnitData.StopData.Sum(x => x.Emisson);



				});
			}

			// Blocks until every unit is done; the cross-unit roll-up below reads each unit's
			// StopData.
			Task.WaitAll(tasks);


			// Count is summed, not counted, since each per-unit item already holds that unit's
			// number of stops.
			data.TotalStopData = data.ProducingUnitData.SelectMany(x => x.StopData).GroupBy(y => y.StopCodeName).Select(g => new StopDataItem
			{
				StopCodeName = g.Key,
				StopCodeColor = g.First().StopCodeColor,
				kWh = g.Sum(y => y.kWh),
				Cost = g.Sum(y => y.Cost),
				Emisson = g.Sum(y => y.Emisson),
				Duration = g.Sum(y => y.Duration),
				Count = g.Sum(y => y.Count),
			}).OrderByDescending(x => x.kWh).ToList();

			data.WasteTotalkWh = data.TotalStopData.Sum(x => x.kWh);
			data.WasteTotalCost = data.TotalStopData.Sum(x => x.Cost);
			data.WasteTotalCO2e = data.TotalStopData.Sum(x => x.Emisson);

			// What was not used during stops counts as production; e.g. a total of 100 kWh with 30
			// kWh of waste gives 70.
			data.ProductionTotalkWh = data.TotalkWh - data.WasteTotalkWh;
			data.ProductionTotalCost = data.TotalCost - data.WasteTotalCost;
			data.ProductionTotalCO2e = data.TotalCO2e - data.WasteTotalCO2e;
		}
	}
}
