/*
 * Scores the health of production data for every producing unit over the last seven full days. For
 * each unit and day, DataHealth gets that day's production intervals and OEE data and checks four
 * ratios with CalculateRedCell. It then reduces each check to a percentage from the count of cells
 * that are not red. GetOEE wraps a single time span and unit as one interval for the OEE lookup.
 */
namespace ALNEVIO.RSProduction.Framework
{
	using System;
	using System.Linq;
	using System.Windows;

	using ALNEVIO.RSProduction.Framework;
	using ALNEVIO.RSProduction.Framework.UI.Model;
	
	using System.Collections.Generic;

	using ALNEVIO.RSProduction.Data.Client.Model;

	using DataRepositoryShared;

	using Common.Interfaces;

	/// <summary>
	/// This script can be used to collect data from the Data Repository.
	/// </summary>

	public partial class UserIndex
	{

		/// <summary>
		/// Both branches return the same four keys, so callers can rely on them. Any exception in
		/// the lookups yields zero for every key instead of being thrown.
		/// </summary>
		public Dictionary<string, double> DataHealth()
		{
			try
			{
				// Each list gets one entry per unit per day. Only the counts are used later, so
				// the order does not matter.
				List<bool> producedWithoutWorktimeRedCells = new List<bool>();
				List<bool> noWorkTimeStopDurationRedCells = new List<bool>();
				List<bool> producedOutsideScheduleRedCells = new List<bool>();
				List<bool> uncategorizedStopTimeRedCells = new List<bool>();
				

				var producingUnits = environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).Cast<dynamic>();
				foreach (var p in producingUnits)
				{
					// With i = 0 the span is yesterday to today, and with i = 6 it is seven days
					// ago to six days ago, so today itself is never included.
					for (int i = 0; i < 7; i++)
					{
						DateTime from = DateTime.Today.AddDays(-(i+1));
						DateTime to = DateTime.Today.AddDays(-i);
						var intervals = GetProductionDayIntervals(from, to, p);
						var oeeValue = CalculateDataHealthItem(GetOEEForDataHealth(from, to, p), intervals);

						// Produktion utan driftstid
						producedWithoutWorktimeRedCells.Add(CalculateRedCell(oeeValue.ProducedWithoutWorktime, oeeValue.ProducedTotal));

						// Stopptid utan driftstid
						noWorkTimeStopDurationRedCells.Add(CalculateRedCell(oeeValue.NoWorkTimeStopDuration, oeeValue.TotalScheduledTime));

						// Producerat utanför schemat
						producedOutsideScheduleRedCells.Add(CalculateRedCell(oeeValue.ProducedOutsideSchedule, oeeValue.ProducedTotal));

						// Okategoriserad driftstopptid.
						uncategorizedStopTimeRedCells.Add(CalculateRedCell(oeeValue.UncategorizedStopTime, oeeValue.TotalStopTime));
					}
				}

				// For example, two units give 14 cells per check. If 3 of them are red, 11 and 14
				// are passed on.
				return new Dictionary<string, double>
				{
					{ "ProducedWithoutWorktime", DivisionToPercent((from x in producedWithoutWorktimeRedCells where x == false select x).Count(), producedWithoutWorktimeRedCells.Count) },
					{ "NoWorktimeStopDuration", DivisionToPercent((from x in noWorkTimeStopDurationRedCells where x == false select x).Count(), noWorkTimeStopDurationRedCells.Count) },
					{ "ProducedOutsideSchedule", DivisionToPercent((from x in producedOutsideScheduleRedCells where x == false select x).Count(), producedOutsideScheduleRedCells.Count) },
					{ "UncategorizedStopTime", DivisionToPercent((from x in uncategorizedStopTimeRedCells where x == false select x).Count(), uncategorizedStopTimeRedCells.Count) }
				};
			}
			catch (Exception)
			{
				return new Dictionary<string, double>
				{
					{ "ProducedWithoutWorktime", 0 },
					{ "NoWorktimeStopDuration", 0 },
					{ "ProducedOutsideSchedule", 0 },
					{ "UncategorizedStopTime", 0 }
				};
			}
		}

		

		public bool CalculateRedCell(double calculatedItem, double denominator)
		{
			// A day with a zero total counts as not red, so it adds to the healthy share.
			if (denominator == 0)
			{
				return false;
			}
			
			// A cell is red only above 10% and up to 1000%. For example, 5 of 40 rounds to 12.5
			// and is red, while 4 of 40 gives exactly 10.0 and is not.
			if (Math.Round(100 * (calculatedItem / denominator), 1) > 10 && Math.Round(100 * (calculatedItem / denominator), 1) <= 1000)
			{
				return true;	
			}
			else return false;
		}



		public object GetOEE(DateTime from, DateTime to, object producingUnit)
		{
			// Returns the OEE for the given interval and producing unit
			List<ProductionDataInterval> intervals = new List<ProductionDataInterval>();
			// One interval covers the whole span for the given unit.
			ProductionDataInterval pdi = new ProductionDataInterval();
			pdi.IntervalStart = from;
			pdi.IntervalEnd = to;
			pdi.ProducingUnit = producingUnit;
			intervals.Add(pdi);

			return RSOEEDataItem.GetRSOEEDataItem(intervals, false);
		}


	}
}
