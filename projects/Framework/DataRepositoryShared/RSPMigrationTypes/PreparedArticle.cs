/*
 * Data holder with no logic: ID, Name, ArticleNumber and an ArticleType Guid list; both attributes
 * repeat one type Guid, the interop one being what Type.GUID returns.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("c10457f9-ba92-3fe6-9065-0fefcf884109")]
    [GuidOvveride(TypeGuid = "c10457f9-ba92-3fe6-9065-0fefcf884109")]
    public class PreparedArticle
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }

        public string ArticleNumber { get; set; }
        public System.Collections.Generic.List<System.Guid> ArticleType { get; set; }
    }
}
