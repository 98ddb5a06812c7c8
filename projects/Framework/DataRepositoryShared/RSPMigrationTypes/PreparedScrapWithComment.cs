/*
 * Unlike most of these holders it has no type Guid attributes; it pairs a Quantity and TimeStamp
 * with a Comment and three Guid lists.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    public class PreparedScrapWithComment
    {
        public System.Guid ID { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public double Quantity { get; set; }
        public System.Collections.Generic.List<System.Guid> ScrapReason { get; set; }
        public System.Collections.Generic.List<System.Guid> OrderUsage { get; set; }
        public string Comment { get; set; }
    }
}
