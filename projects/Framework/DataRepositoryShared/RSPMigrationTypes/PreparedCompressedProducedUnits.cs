/*
 * Holds a double count, a TimeStamp and a WorkTimeID Guid list; the reworked and scrapped holders
 * repeat this shape under other type Guids.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("bf45f5e7-b08c-3317-a739-3298892229a5")]
    [GuidOvveride(TypeGuid = "bf45f5e7-b08c-3317-a739-3298892229a5")]
    public class PreparedCompressedProducedUnits
    {
        public System.Guid ID { get; set; }
        public double noOfproducedUnits { get; set; }
        public System.Collections.Generic.List<System.Guid> WorkTimeID { get; set; }
        public System.DateTime TimeStamp { get; set; }
    }
}
