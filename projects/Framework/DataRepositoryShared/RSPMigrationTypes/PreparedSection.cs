/*
 * Holds ID, Name and a ParentSection Guid list, with no type Guid attributes.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    public class PreparedSection
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<System.Guid> ParentSection { get; set; }
    }
}
