/*
 * Computes combined manual production rates (produced, reworked and scrapped units per second) for
 * a list of work-time records. Each record's rate is cached by ID in the caller's dictionary. For
 * an uncached record it builds a temporary RSOEEDataItem over that record's producing unit and
 * interval, calculates its durations, and divides the summed quantities by the net running time.
 * The result adds up the per-record rates, cached ones included, so repeated calls reuse earlier
 * work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
	public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
	{
		/// <summary>
		/// ProductionRates is shared state that this method adds to, so later calls with the same
		/// records skip the recalculation.
		/// </summary>
		private RSOEEDataItem.WorkTimeManualProductionRate GetProductionRate(List<object> list, Dictionary<Guid, RSOEEDataItem.WorkTimeManualProductionRate> ProductionRates)
		{
			List<RSOEEDataItem.WorkTimeManualProductionRate> WorkTimeManualProductionRates = new List<RSOEEDataItem.WorkTimeManualProductionRate>();
			// Members are resolved at runtime through dynamic, so each item must expose ID, the
			// three reference collections, ProducingUnit and interval bounds.
			foreach (dynamic iRSProxyItem in list)
			{
				if (!ProductionRates.ContainsKey(iRSProxyItem.ID))
				{
					// Records with no scrap, rework or produced entries skip the costly Calculate
					// call and get an all-zero rate.
					if (((RSReferenceCollectionBase)iRSProxyItem.ProducingUnitWorkTimeScraps).Count<IRSProxyItem>() + ((RSReferenceCollectionBase)iRSProxyItem.ProducingUnitWorkTimeReworks).Count<IRSProxyItem>() + ((RSReferenceCollectionBase)iRSProxyItem.ProducingUnitWorkTimeProducedUnits).Count<IRSProxyItem>() > 0)
					{
						RSOEEDataItem.WorkTimeManualProductionRate rate = new RSOEEDataItem.WorkTimeManualProductionRate();
						RSOEEDataItem intervalItem = new RSOEEDataItem()
						{
							ProductionIntervals = new List<ProductionDataInterval>()
							{
								new ProductionDataInterval() { ProducingUnit = iRSProxyItem.ProducingUnit, IntervalStart = iRSProxyItem.IntervalStart, IntervalEnd = iRSProxyItem.IntervalEnd }
							}
						};
						// Calculate must run before the duration fields below are read.
						intervalItem.Calculate(true, false);
						// Net running time; if it is not positive, a zero rate is kept for this
						// item. Example: 3600 scheduled, 600 stopped and 0 setup
						// leave 3000, so 1500 units give 0.5 per second.
						double Time = intervalItem.ScheduledDuration_data - intervalItem.StopDuration_data - intervalItem.SetupStopDuration_data;
						if (Time > 0)
						{
							rate.ProducedUnitsPerSecond = ((RSReferenceCollectionBase)iRSProxyItem.ProducingUnitWorkTimeProducedUnits).Sum((IRSProxyItem x) => (double)((dynamic)x).Quantity) / Time;
							rate.ReworkedUnitsPerSecond = ((RSReferenceCollectionBase)iRSProxyItem.ProducingUnitWorkTimeReworks).Sum((IRSProxyItem x) => (double)((dynamic)x).Quantity) / Time;
							rate.ScrappedUnitsPerSecond = ((RSReferenceCollectionBase)iRSProxyItem.ProducingUnitWorkTimeScraps).Sum((IRSProxyItem x) => (double)((dynamic)x).Quantity) / Time;
						}
						ProductionRates.Add(iRSProxyItem.ID, rate);
					}
					else
					{
						ProductionRates.Add(iRSProxyItem.ID, new RSOEEDataItem.WorkTimeManualProductionRate());
					}
				}
				// An ID that appears twice in the list adds its cached rate to the totals twice.
				WorkTimeManualProductionRates.Add(ProductionRates[iRSProxyItem.ID]);
			}
			// Rates add directly: records at 0.5 and 0.25 produced units per second give 0.75.
			return new RSOEEDataItem.WorkTimeManualProductionRate()
			{
				ProducedUnitsPerSecond = WorkTimeManualProductionRates.Sum((RSOEEDataItem.WorkTimeManualProductionRate x) => x.ProducedUnitsPerSecond),
				ReworkedUnitsPerSecond = WorkTimeManualProductionRates.Sum((RSOEEDataItem.WorkTimeManualProductionRate x) => x.ReworkedUnitsPerSecond),
				ScrappedUnitsPerSecond = WorkTimeManualProductionRates.Sum((RSOEEDataItem.WorkTimeManualProductionRate x) => x.ScrappedUnitsPerSecond)
			};
		}
	}
}
