/*
 * Event data carrying a ServerTime value, which defaults to DateTime.MinValue until set.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class ServerTimeUpdateEventArgs : EventArgs
	{
		public DateTime ServerTime { get; set; }
		public ServerTimeUpdateEventArgs() : base() { }

	}
}
