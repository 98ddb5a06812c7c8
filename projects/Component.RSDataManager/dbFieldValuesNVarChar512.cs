/*
 * Row holding a string value keyed by fieldDefinitionId and entityInstanceId Guids.
 */
using System;
	
namespace Component.RSDataManager
{
    public class dbFieldValuesNVarChar512
    {
        public System.Guid fieldDefinitionId { get; set; }
        public string value { get; set; }
        public System.Guid entityInstanceId { get; set; }
    }
}
