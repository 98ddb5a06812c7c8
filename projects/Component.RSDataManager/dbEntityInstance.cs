/*
 * Row of two Guids, id and entityTypeId, read through dbRSSystemEntities.
 */
using System;
	
namespace Component.RSDataManager
{
    public class dbEntityInstance
    {
        public System.Guid id { get; set; }
        public System.Guid entityTypeId { get; set; }
    }
}
