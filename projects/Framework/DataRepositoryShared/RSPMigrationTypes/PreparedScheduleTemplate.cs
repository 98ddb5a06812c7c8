/*
 * Same ID, Caption and Color shape as PreparedScheduleInstance, told apart only by the type Guid
 * in its two attributes.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("d1a35eff-8a96-3076-a4bf-f53c2cb363e8")]
    [GuidOvveride(TypeGuid = "d1a35eff-8a96-3076-a4bf-f53c2cb363e8")]
    public class PreparedScheduleTemplate
    {
        public System.Guid ID { get; set; }
        public string Caption { get; set; }
        public string Color { get; set; }
    }
}
