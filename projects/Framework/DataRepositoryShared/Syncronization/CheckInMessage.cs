/*
 * Carries the result of a client check-in: the server time, whether the client is new, changes it
 * has not seen, updates to existing changes, and the current model ids and counts. Each list and
 * the model settings start out non-null, so readers can iterate without null checks.
 */
using Library.DataRepositoryShared.Syncronization.Changes;
using System;
using System.Collections.Generic;

namespace DataRepositoryShared.Syncronization
{
    public class CheckInMessage
    {
		public DateTime ServerTime { get; set; }
		public bool IsNewClient { get; set; }
		public List<ChangeBase> NotSeenChanges { get; set; } = new List<ChangeBase>();
		public CurrentModelSettings CurrentModel { get; set; } = new CurrentModelSettings();
		public List<ChangeUpdate> ChangeUpdates { get; set; } = new List<ChangeUpdate>();
	}

    public class CurrentModelSettings
    {
        public Guid? CurrentEntityModelID { get; set; }
		public DateTime? CurrentEntityModelCreateDate { get; set; }
        public Guid? CurrentDefinitionModelID { get; set; }
		public DateTime? CurrentDefinitionModelCreateDate { get; set; }
		public long NumberOfChangesRecieved { get; set; }
		public long NumberOfNewItemsRecieved { get; set; }
	}
}
