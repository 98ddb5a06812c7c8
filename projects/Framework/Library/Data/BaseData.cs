/*
 * Common metadata inherited by EntityData and FieldData: entity type, source, plugin flag, last
 * update time and change GUID.
 */
using System;
namespace Library.Data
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
