/*
 * Holds one row with a Guid id and baseTypeId, a caption and four boolean flags, queried through
 * dbRSSystemEntities.
 */
using System;
	
namespace Component.RSDataManager
{
    public class dbEntityDefinition
    {
        public System.Guid id { get; set; }
        public string caption { get; set; }
        public System.Guid baseTypeId { get; set; }
        public bool published { get; set; }
        public bool disabled { get; set; }
        public bool isReadOnly { get; set; }
        public bool isDimension { get; set; }
    }
}
