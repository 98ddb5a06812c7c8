/*
 * Holds three Guid identifiers per row; dbRSSystemEntities exposes these rows as a DbSet.
 */
using System;
	
namespace Component.RSDataManager
{
    public class FieldValueReference
    {
        public System.Guid fieldDefinitionId { get; set; }
        public System.Guid entityInstanceId { get; set; }
        public System.Guid referenceInstanceId { get; set; }
    }
}
