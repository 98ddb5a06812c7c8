/*
 * Same shape as dbFieldValuesNVarChar512, but exposed through its own DbSet,
 * dbFieldValuesNVarCharMaxs.
 */
using System;
	
namespace Component.RSDataManager
{
    public class dbFieldValuesNVarCharMax
    {
        public System.Guid fieldDefinitionId { get; set; }
        public string value { get; set; }
        public System.Guid entityInstanceId { get; set; }
    }
}
