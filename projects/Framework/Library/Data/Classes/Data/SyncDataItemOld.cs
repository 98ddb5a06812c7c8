using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;


namespace Library.Data.Classes.Data
{
    /// <summary>
    /// Legacy result of a sync call.
    /// </summary>
    public class SyncDataItemOld
    {
        //Last changenumber on the repository
        public long lastChangeNumber { get; set; }

        //if true the client should reload all data
        public bool ReloadData { get; set; }

        //List of changes since last syncronization
        public List<ChangeData> ChangedData { get; set; }

        //List of new entities
        public List<RSEntity> NewEntities { get; set; }

        /// <summary>
        /// The server's clock at the time of the response.
        /// </summary>
        public DateTime ServerTime { get; set; }        

    }
}
