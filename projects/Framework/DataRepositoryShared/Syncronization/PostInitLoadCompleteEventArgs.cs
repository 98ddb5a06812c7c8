/*
 * Event data reporting a completed step, with Error left null unless a caller assigns an
 * exception.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class PostInitLoadCompleteEventArgs : EventArgs
	{
		public Exception Error { get; set; }
		public PostInitLoadCompleteEventArgs() : base() { }
	}
}
