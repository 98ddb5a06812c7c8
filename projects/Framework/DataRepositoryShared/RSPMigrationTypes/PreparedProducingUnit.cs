/*
 * Holds settings as scalars: three cycle-time doubles, two threshold doubles, UnitsPerCycle, an
 * int SetupCycles, prefix and suffix strings, a Name and two Guid lists.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("527594ed-22d6-3d35-b137-4294267e17a9")]
    [GuidOvveride(TypeGuid = "527594ed-22d6-3d35-b137-4294267e17a9")]
    public class PreparedProducingUnit
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<System.Guid> DefaultSchedule { get; set; }
        public System.Collections.Generic.List<System.Guid> Sections { get; set; }
        public double ProductionStopThreshold { get; set; }
        public double MicroStopThreshold { get; set; }
        public string UnitPrefix { get; set; }
        public string UnitSuffix { get; set; }
        public double LongestCycleTime { get; set; }
        public double OptimalCycleTime { get; set; }
        /// <summary>
        /// SetupCycles is an int here but a long in PreparedProductionData, so copying from there
        /// to here needs a narrowing conversion.
        /// </summary>
        public int SetupCycles { get; set; }
        public double ShortestCycleTime { get; set; }
        public double UnitsPerCycle { get; set; }
    }
}
