/*
 * Event data carrying an InitializeManyReferences flag, false by default, and an Error exception,
 * null unless set.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class PreInitLoadCompleteEventArgs : EventArgs
	{
		public Boolean InitializeManyReferences { get; set; }
		public Exception Error { get; set; }
		public PreInitLoadCompleteEventArgs() : base() { }
	}
}
