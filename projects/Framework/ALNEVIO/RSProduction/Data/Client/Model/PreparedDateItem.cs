/*
 * Carries one timestamp, serialized by protobuf-net as field 1.
 */
using System;
using ProtoBuf;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
	[ProtoContract]
	public class PreparedDateItem
	{
		[ProtoMember(1)]
		public DateTime TimeStamp { get; set; }
	}
}
