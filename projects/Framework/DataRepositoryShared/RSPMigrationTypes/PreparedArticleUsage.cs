/*
 * Holds ID, StartTime, a nullable EndTime, a Completed flag and ProducingUnit, Article and
 * ProductionData Guid lists.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("50a97e7f-b04e-3777-aa0c-921e1a2e2ba7")]
    [GuidOvveride(TypeGuid = "50a97e7f-b04e-3777-aa0c-921e1a2e2ba7")]
    public class PreparedArticleUsage
    {
        public System.Guid ID { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.DateTime StartTime { get; set; }
        /// <summary>
        /// Null is how this holder expresses an open end; StartTime is not nullable and stays
        /// DateTime.MinValue when unset.
        /// </summary>
        public System.DateTime? EndTime { get; set; }
        public System.Collections.Generic.List<System.Guid> Article { get; set; }
        public System.Collections.Generic.List<System.Guid> ProductionData { get; set; }
        public bool Completed { get; set; }
    }
}
