/*
 * Holds an ID with Name, Color and Description strings and carries its fixed type Guid in both
 * attributes.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("7ac0acc4-9b97-3752-8960-e810c0132214")]
    [GuidOvveride(TypeGuid = "7ac0acc4-9b97-3752-8960-e810c0132214")]
    public class PreparedScrapReason
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string Description { get; set; }
    }
}
