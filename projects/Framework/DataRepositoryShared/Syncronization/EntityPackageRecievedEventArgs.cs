/*
 * Event data for a received batch of RSEntity objects, with packet position, packet count and
 * elapsed times.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;

namespace DataRepositoryShared.Syncronization
{
	public class EntityPackageRecievedEventArgs : EventArgs
	{
		/// <summary>
		/// Starts null; the constructor creates no list.
		/// </summary>
		public List<RSEntity> RecievedEntities { get; set; }
		public long PacketNumber { get; set; }
		public long NoOfPackets { get; set; }
		public TimeSpan TimeElapsedPackage { get; set; }
		public TimeSpan TimeElapsedTotal { get; set; }
		public EntityPackageRecievedEventArgs() : base() { }
	}
}
