/*
 * Holds an interval whose IntervalEnd is nullable while IntervalStart is not, plus ProducingUnit
 * and Operator Guid lists that stay null until assigned.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("9b35382d-2af0-3db8-a83d-608e1504f5c5")]
    [GuidOvveride(TypeGuid = "9b35382d-2af0-3db8-a83d-608e1504f5c5")]
    public class PreparedOperatorWorkTime
    {
        public System.Guid ID { get; set; }
        public System.DateTime IntervalStart { get; set; }
        public System.DateTime? IntervalEnd { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.Collections.Generic.List<System.Guid> Operator { get; set; }
    }
}
