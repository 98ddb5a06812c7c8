/*
 * Event data exposing an RSHubConnection through Hub, null until a caller sets it.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class ConnectedEventArgs : EventArgs
	{
		public RSHubConnection Hub { get; set; }
		public ConnectedEventArgs() : base() { }
	}
}
