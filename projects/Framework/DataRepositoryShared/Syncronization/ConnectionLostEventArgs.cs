/*
 * Event data exposing an RSHubConnection through Hub; it stays null until assigned.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class ConnectionLostEventArgs : EventArgs
	{
		public RSHubConnection Hub { get; set; }
		public ConnectionLostEventArgs() : base() { }
	}
}
