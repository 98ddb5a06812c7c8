/*
 * Same four members as PreparedCompressedProducedUnits, count named noOfproducedUnits included,
 * told apart from it only by the type Guid.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("940421cb-6285-3f83-9b5f-00bc299db05d")]
    [GuidOvveride(TypeGuid = "940421cb-6285-3f83-9b5f-00bc299db05d")]
    public class PreparedCompressedReworkedUnits
    {
        public System.Guid ID { get; set; }
        public double noOfproducedUnits { get; set; }
        public System.Collections.Generic.List<System.Guid> WorkTimeID { get; set; }
        public System.DateTime TimeStamp { get; set; }
    }
}
