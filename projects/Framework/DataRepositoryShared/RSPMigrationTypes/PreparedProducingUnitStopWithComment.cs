/*
 * Holds an interval with required StartTime and nullable EndTime, a free-text Comment, and
 * ProducingUnit and StopReason Guid lists that stay null until assigned.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("226ac56c-9c48-3c5d-b2c5-bb93c252bc33")]
    [GuidOvveride(TypeGuid = "226ac56c-9c48-3c5d-b2c5-bb93c252bc33")]
    public class PreparedProducingUnitStopWithComment
    {
        public System.Guid ID { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime? EndTime { get; set; }
        public System.Collections.Generic.List<System.Guid> StopReason { get; set; }
        public string Comment { get; set; }
    }
}
