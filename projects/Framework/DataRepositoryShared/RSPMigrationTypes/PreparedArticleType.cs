/*
 * Minimal ID and Name holder, tagged with one type Guid through both the interop Guid attribute
 * and GuidOvveride.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("2584cc60-540b-3887-8c49-777fb9a31133")]
    [GuidOvveride(TypeGuid = "2584cc60-540b-3887-8c49-777fb9a31133")]
    public class PreparedArticleType
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
    }
}
