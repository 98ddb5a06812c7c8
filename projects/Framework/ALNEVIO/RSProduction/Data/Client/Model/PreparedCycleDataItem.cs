/*
 * Wraps a dynamic cycle record and exposes its fields through typed properties, so the record's
 * runtime members decide each value. The interval bounds are read from the record's TimeStamp and
 * LastTimeStamp. Unit, station and stop-handling flag are passed through only when
 * RSOEEDataItem.ContainsAlternateUnits is true. Equality compares IDs alone.
 */
using System;
using ProtoBuf;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
	[ProtoContract]
	public class PreparedCycleDataItem : PreparedIntervalDataItemBase
	{
		/// <summary>
		/// The setter is empty, so assigned values are dropped and both bounds always follow
		/// OriginalItem.
		/// </summary>
		public override DateTime IntervalStart { get { return OriginalItem.TimeStamp; } set { } }
		public override DateTime IntervalEnd { get { return OriginalItem.LastTimeStamp; } set { } }

		public PreparedCycleDataItem(dynamic cycleItem)
		{
			this.OriginalItem = cycleItem;
		}

		public Guid ID { get { return OriginalItem.ID; } }

		public dynamic OriginalItem { get; set; }

		public long Amount { get { return OriginalItem.Quantity; } }

		public double LongestMeasuredCycleTime { get { return OriginalItem.MaxCycleTime; } }

		public double ShortestMeasuredCycleTime { get { return OriginalItem.MinCycleTime; } }

		public dynamic ProductionUnit
		{
			get
			{
				// Any flag value other than true yields null instead of the record's unit.
				return RSOEEDataItem.ContainsAlternateUnits == true ?
					OriginalItem.ProductionUnit : null;
			}
		}

		public dynamic Station
		{
			get
			{
				return RSOEEDataItem.ContainsAlternateUnits == true ?
					OriginalItem.Station : null;
			}
		}

		public bool DisableStopHandling
		{
			get
			{
				return RSOEEDataItem.ContainsAlternateUnits == true ?
					OriginalItem.DisableStopHandling : false;
			}
		}

		public override bool Equals(object obj)
		{
			var otherCycle = obj as PreparedCycleDataItem; //Cast values
			if (otherCycle == null) //Validate cast
				return false;
			// Two wrappers around different records with the same ID count as equal.
			return otherCycle.ID == ID;
		}
	}
}
