/*
 * Holds an interval in which, unlike the other interval holders, IntervalEnd is not nullable, plus
 * ProducingUnit, Shift and Schedule Guid lists that stay null until assigned.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("bef96c29-a087-3971-a79f-e9ec5981d50e")]
    [GuidOvveride(TypeGuid = "bef96c29-a087-3971-a79f-e9ec5981d50e")]
    public class PreparedShiftInstance
    {
        public System.Guid ID { get; set; }
        public System.DateTime IntervalStart { get; set; }
        public System.DateTime IntervalEnd { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.Collections.Generic.List<System.Guid> Shift { get; set; }
        public System.Collections.Generic.List<System.Guid> Schedule { get; set; }
    }
}
