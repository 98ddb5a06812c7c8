/*
 * Base interval item that serializes its start and end as protobuf fields 1 and 2 and declares
 * PreparedIntervalDataItem as subtype 1001.
 */
using System;
using ProtoBuf;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
	[ProtoContract]
	[ProtoInclude(1001, typeof(PreparedIntervalDataItem))]
	public class PreparedIntervalDataItemBase : IComparable<PreparedIntervalDataItemBase>
	{
		[ProtoMember(1)]
		public virtual DateTime IntervalStart { get; set; }
		[ProtoMember(2)]
		public virtual DateTime IntervalEnd { get; set; }

		/// <summary>
		/// Overlapping intervals compare as 0, a later other gives 1, and an earlier one gives -1.
		/// </summary>
		public int CompareTo(PreparedIntervalDataItemBase other)
		{
			if (other.IntervalStart < this.IntervalEnd && other.IntervalEnd > this.IntervalStart)
				return 0;
			if (other.IntervalStart >= this.IntervalEnd)
				return 1;
			return -1;
		}
	}
}
