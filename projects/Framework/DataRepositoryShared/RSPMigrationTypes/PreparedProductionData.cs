/*
 * Holds cycle-time and threshold doubles with an OrderUsage Guid list; the numeric members mirror
 * several on PreparedProducingUnit, with SetupCycles as long rather than int.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("f9fac70c-9233-31d8-84a5-6243bd6458fc")]
    [GuidOvveride(TypeGuid = "f9fac70c-9233-31d8-84a5-6243bd6458fc")]
    public class PreparedProductionData
    {
        public System.Guid ID { get; set; }
        public System.Collections.Generic.List<System.Guid> OrderUsage { get; set; }
        public double OptimalCycleTime { get; set; }
        public double LongestCycleTime { get; set; }
        public double ShortestCycleTime { get; set; }
        public double UnitsPerCycle { get; set; }
        public double ProductionStopThreshold { get; set; }
        public double ShortestStopinTerminal { get; set; }
        public long SetupCycles { get; set; }
    }
}
