/*
 * Plain property bag of ids, a flag and a timestamp that the entity and field data records
 * inherit.
 */
using System;

namespace Library.MasterStorage
{
    public class BaseData
    {
        public Guid EntityTypeId { get; set; }

        public Guid Source { get; set; }
        
        public bool PluginDefined { get; set; }

        public DateTime LastUpdate { get; set; }

        public Guid ChangeGuid { get; set; }
    }
}
