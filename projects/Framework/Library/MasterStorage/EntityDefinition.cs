/*
 * Definition of an entity type, adding a base type id and a dimension flag to BaseDefinition.
 */
using System;

namespace Library.MasterStorage
{
    public class EntityDefinition : BaseDefinition
    {
        public Guid BaseTypeId { get; set; }
        public bool IsDimension { get; set; }
    }
}
