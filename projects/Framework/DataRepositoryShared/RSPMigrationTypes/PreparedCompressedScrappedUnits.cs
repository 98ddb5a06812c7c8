/*
 * Shares the exact members of the produced and reworked holders, count name noOfproducedUnits
 * included, and differs only in the type Guid on its attributes.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("ca600f4b-91ff-3eac-8ae0-f5e4bf8bbd32")]
    [GuidOvveride(TypeGuid = "ca600f4b-91ff-3eac-8ae0-f5e4bf8bbd32")]
    public class PreparedCompressedScrappedUnits
    {
        public System.Guid ID { get; set; }
        public double noOfproducedUnits { get; set; }
        public System.Collections.Generic.List<System.Guid> WorkTimeID { get; set; }
        public System.DateTime TimeStamp { get; set; }
    }
}
