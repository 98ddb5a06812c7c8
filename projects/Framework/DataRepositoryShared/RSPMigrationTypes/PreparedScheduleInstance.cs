/*
 * Holds an ID with Caption and Color strings; PreparedScheduleTemplate and PreparedShift have the
 * same three members under other type Guids.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("0bedb329-5e20-32ae-9e6e-12781472943a")]
    [GuidOvveride(TypeGuid = "0bedb329-5e20-32ae-9e6e-12781472943a")]
    public class PreparedScheduleInstance
    {
        public System.Guid ID { get; set; }
        public string Caption { get; set; }
        public string Color { get; set; }
    }
}
