/*
 * Data record for one entity, adding its own id and a disabled flag to BaseData.
 */
using System;

namespace Library.MasterStorage
{
    public class EntityData : BaseData
    {
        public Guid Id { get; set; }
        public bool Disabled { get; set; }
    }
}
