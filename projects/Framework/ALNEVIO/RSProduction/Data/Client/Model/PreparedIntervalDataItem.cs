/*
 * Describes one time span with its work times, manual production figures, schedule and OEE
 * settings, serialized by protobuf-net under numbered fields. The base class registers it as
 * subtype 1001, so its fields travel with the base's interval bounds. CompareTo orders spans by
 * overlap rather than by value.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
	[ProtoContract]
	public class PreparedIntervalDataItem : PreparedIntervalDataItemBase
	{
		/// <summary>
		/// OverwriteList makes deserialization replace this initial empty list instead of appending
		/// to it.
		/// </summary>
		[ProtoMember(1, OverwriteList = true)]
		public List<dynamic> WorkTimes = new List<dynamic>();
		

		[ProtoMember(3, OverwriteList = true)]
		public List<WorkTimeManualData> WorkTimeManualProductiondata = new List<WorkTimeManualData>();
		
		[ProtoMember(4)]
		public double LongestCycleTime { get; set; }

		[ProtoMember(5)]
		public double ProductionStopThreshold { get; set; }

		[ProtoMember(6)]
		public double ShortestStopToDisplay { get; set; }
		
		[ProtoMember(7)]
		public double UnitsPerCycle { get; set; }

		[ProtoMember(8)]
		public bool UseUnitsPerCycleOnScrap { get; set; }

		[ProtoMember(9)]
		public double OptimalCycleTime { get; set; }

		[ProtoMember(10)]
		public double AssignedTime { get; set; }

		[ProtoMember(11)]
		public double ManualProducedUnits { get; set; }

		[ProtoMember(12)]
		public double ManualScrappedUnits { get; set; }

		[ProtoMember(13)]
		public double ManualReworkedUnits { get; set; }

		[ProtoMember(14)]
		public double WorkTimeProductionTime { get; set; }

		[ProtoMember(15)]
		public double GoalValueOEE { get; set; }

		[ProtoMember(16)]
		public Guid WorkTimeID { get; set; }

		[ProtoMember(17)]
		public int SetupCycles { get; set; }

		[ProtoMember(18)]
		public bool HasScheduleRaw { get; set; }

		[ProtoMember(19)]
		public bool HasSchedule { get; set; }

		[ProtoMember(20)]
		public bool HasBreak { get; set; }

		[ProtoMember(21)]
		public bool HasWorkTime { get; set; }

		[ProtoMember(22)]
		public bool IsOngoing { get; set; }

		[ProtoMember(23)]
		public bool IsSetup { get; set; }

		[ProtoMember(24)]
		public bool IsCalculated { get; set; }

		[ProtoMember(25)]
		public dynamic OEETotalData { get; set; }

		[ProtoMember(26)]
		public dynamic Category { get; set; }

		[ProtoMember(27)]
		public bool DisableCycleSignalStopHandling { get; set; }

		[ProtoMember(28)]
		public bool ExcludeFromReports { get; set; }

		[ProtoMember(29)]
		public bool ExcludeFromOEE { get; set; }

		/// <summary>
		/// Unlike the other lists this one has no initializer, so it stays null until something
		/// assigns it.
		/// </summary>
		[ProtoMember(30, OverwriteList = true)]
		public List<dynamic> ScheduleInstances { get; set; }

		/// <summary>
		/// This overload is chosen when the argument's static type is PreparedIntervalDataItem.
		/// Intervals are treated as half-open. With this = 8:00–9:00, other = 8:30–10:00 overlaps
		/// and gives 0. Other = 9:00–10:00 only touches, fails the first test, and gives 1. Other =
		/// 7:00–8:00 fails both tests and gives -1.
		/// </summary>
		public int CompareTo(PreparedIntervalDataItem other)
		{
			if (other.IntervalStart < this.IntervalEnd && other.IntervalEnd > this.IntervalStart)
				return 0;
			if (other.IntervalStart >= this.IntervalEnd)
				return 1;
			return -1;
		}

	}
}
