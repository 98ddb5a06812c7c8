/*
 * Event data holding previous and new version strings, both null until a caller sets them.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class ServerVersionChangedEventArgs : EventArgs
	{
		public String PreviousVersion { get; set; }
		public String NewVersion { get; set; }
		public ServerVersionChangedEventArgs() : base() { }
	}
}
