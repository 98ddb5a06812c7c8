using DataRepositoryShared.Data;
using Library.DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared.Syncronization.Changes;
using System;
using System.Linq;

namespace DataRepositoryShared.Syncronization
{
	/// <summary>
	/// Raised per received change; Change holds that single change.
	/// </summary>
	public class ChangeRecievedEventArgs : EventArgs
	{
		/// <summary>
		/// Contains all the changes sent from the server when a change is recieved
		/// </summary>
		public ChangeBase Change { get; set; }
	}

	public class SettingsChangedEventArgs : EventArgs
	{
		public SyncronizationSettings NewSettings { get; set; }
	}

	/// <summary>
	/// Raised after a change has been applied to the model.
	/// </summary>
	public class ChangeMergedInModelEventArgs : EventArgs
	{
		/// <summary>
		/// Which change was merged
		/// </summary>
		public ChangeBase Change { get; set; }
	}  
}
