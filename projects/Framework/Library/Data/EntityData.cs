/*
 * Entity record; its Id is the key RSEntitySynchronizedList deduplicates on.
 */
using System;
namespace Library.Data
{
    public class EntityData : BaseData
    {
        public Guid Id { get; set; }
        public bool Disabled { get; set; }
        public string EntityKey { get; set; }
    }
}
