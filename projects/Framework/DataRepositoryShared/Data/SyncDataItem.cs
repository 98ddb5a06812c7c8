/*
 * Groups one sync batch: changed data, new entities, the last change number, server time and a
 * full-reload flag.
 */
using System;
using System.Collections.Generic;


namespace DataRepositoryShared.Data {
    public class SyncDataItem {
        public long lastChangeNumber { get; set; }

        public bool ReloadData { get; set; }

        public List<ChangeData> ChangedData { get; set; }

        public List<RSEntity> NewEntities { get; set; }        

        public DateTime ServerTime { get; set; }        
    }
}
