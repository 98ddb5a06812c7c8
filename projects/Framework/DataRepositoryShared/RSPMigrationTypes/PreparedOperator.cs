/*
 * Holds an ID with two strings, Name and LoginCode, kept as given with no checks or formatting.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("aa2b0ada-49b2-3c95-80b1-5a91a928ec98")]
    [GuidOvveride(TypeGuid = "aa2b0ada-49b2-3c95-80b1-5a91a928ec98")]
    public class PreparedOperator
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public string LoginCode { get; set; }
    }
}
