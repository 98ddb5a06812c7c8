/*
 * Holds ID, Name, Description and Color strings plus ForceComment and ExcludeFromSchedule flags,
 * initialized to false, which is also the default for bool.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("3b1be391-075a-3248-abae-74e4adb5c1a1")]
    [GuidOvveride(TypeGuid = "3b1be391-075a-3248-abae-74e4adb5c1a1")]
    public class PreparedStopReason
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public bool ForceComment { get; set; } = false;
        public bool ExcludeFromSchedule { get; set; } = false;
        public string Description { get; set; }
        public string Color { get; set; }
    }
}
