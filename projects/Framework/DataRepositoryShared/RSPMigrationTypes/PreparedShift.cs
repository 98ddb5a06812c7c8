/*
 * Holds ID, Caption and Color, the same members as the schedule holders, under its own type Guid.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("4b4cc645-bceb-317f-b28b-8eb24d5d75da")]
    [GuidOvveride(TypeGuid = "4b4cc645-bceb-317f-b28b-8eb24d5d75da")]
    public class PreparedShift
    {
        public System.Guid ID { get; set; }
        public string Caption { get; set; }
        public string Color { get; set; }
    }
}
