/*
 * Splits each production period into the stretches covered by its unit's shifts and the gaps
 * around them, then reports how many units were produced outside the schedule. A cursor walks each
 * period through its overlapping shifts in start order. Covered pieces go to one list and
 * uncovered pieces to another. Each list is then passed to RSOEEDataItem.GetRSOEEDataItem, and two
 * totals are returned on an ExpandoObject.
 */
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Framework
{
	public partial class UserIndex
	{
		public object CalculateProductionOutsideOrderOnSchedule(List<ProductionDataInterval> dataIntervals)
		{
			var newIntervals = new List<ProductionDataInterval>();
			var excessintervals = new List<ProductionDataInterval>();
			foreach (var interval in dataIntervals)
			{
				// Cursor marking how far into this period has been assigned; it only moves
				// forward.
				var intervalStart = interval.IntervalStart;
				// Keeps shifts with both ends set, start before end, and some overlap with the
				// period; ordering by start lets the cursor advance in one pass.
				var overlappingShifts =
					(interval.ProducingUnit.Shifts as IEnumerable<dynamic>)
						.Where(
							x =>
								x.IntervalStart != null && x.IntervalEnd != null
								&& x.IntervalStart < x.IntervalEnd
								&& x.IntervalStart < interval.IntervalEnd && x.IntervalEnd > interval.IntervalStart)
								.OrderBy(x => x.IntervalStart)
						.ToList();
				// A period with no overlapping shift skips this loop and lies wholly outside schedule.
				if (overlappingShifts.Count > 0)
				{
					foreach (var shift in overlappingShifts)
					{
						var newInterval = new ProductionDataInterval
						{
							ProducingUnit = interval.ProducingUnit
						};

						// Example: period 8–12, shift 9–11 gives excess 8–9, inside 9–11, then
						// excess 11–12 after the loop.
						if (shift.IntervalStart > intervalStart)
						{

							var excessInterval = new ProductionDataInterval
							{
								ProducingUnit = interval.ProducingUnit,
								IntervalStart = intervalStart
							};
							excessInterval.IntervalEnd = shift.IntervalStart;

							excessintervals.Add(excessInterval);

							intervalStart = excessInterval.IntervalEnd.Value;
						}

						newInterval.IntervalStart = intervalStart;
						// A shift ending at or before the cursor, such as one overlapping an
						// earlier shift, adds nothing.
						if (shift.IntervalEnd > intervalStart)
						{
							// Clips the inside piece to the period end.
							if (shift.IntervalEnd > interval.IntervalEnd)
							{
								newInterval.IntervalEnd = interval.IntervalEnd;
							}
							else
							{
								newInterval.IntervalEnd = shift.IntervalEnd;
							}

							newIntervals.Add(newInterval);

							intervalStart = newInterval.IntervalEnd.Value;
						}

						if (intervalStart >= interval.IntervalEnd)
						{
							// done with calculating intervals
							break;
						}
					}
				}

				// Whatever remains after the last shift, or the whole period when no shift
				// overlaps it, counts as outside schedule.
				if (intervalStart < interval.IntervalEnd)
				{
					var excessInterval = new ProductionDataInterval
					{
						ProducingUnit = interval.ProducingUnit,
						IntervalStart = intervalStart,
						IntervalEnd = interval.IntervalEnd
					};
					excessintervals.Add(excessInterval);
				}
			}

			var insideScheduleOEE = RSOEEDataItem.GetRSOEEDataItem(newIntervals, false);
			var produced = 0.0;

			foreach (var x in insideScheduleOEE.CalculatedWorkTimes)
			{
				produced += x.ProducedUnits_Total_data;
			}

			var outsideScheduleOEE = RSOEEDataItem.GetRSOEEDataItem(excessintervals, false);

			dynamic result = new System.Dynamic.ExpandoObject();
			// Units counted inside the schedule but not in the summed CalculatedWorkTimes.
			result.ProducedWithoutWorktime = insideScheduleOEE.ProducedUnits_Total_data - produced;
			result.ProducedOutsideSchedule = outsideScheduleOEE.ProducedUnits_Total_data;

			return result;
		}
	}
}
