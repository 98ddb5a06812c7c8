/*
 * Event data with no members beyond EventArgs, so raising the event is the whole message.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
	public class DefinitionModelResetEventArgs : EventArgs
	{
		public DefinitionModelResetEventArgs() : base() { }
	}
}
