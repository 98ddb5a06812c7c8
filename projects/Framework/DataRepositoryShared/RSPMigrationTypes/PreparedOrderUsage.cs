/*
 * Same shape as PreparedArticleUsage with an Order Guid list in place of Article: nullable
 * EndTime, Completed flag, three Guid lists and an ID.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("5187a4c5-5d40-39c0-a298-07f766de81b8")]
    [GuidOvveride(TypeGuid = "5187a4c5-5d40-39c0-a298-07f766de81b8")]
    public class PreparedOrderUsage
    {
        public System.Guid ID { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.DateTime StartTime { get; set; }
        public System.DateTime? EndTime { get; set; }
        public System.Collections.Generic.List<System.Guid> Order { get; set; }
        public System.Collections.Generic.List<System.Guid> ProductionData { get; set; }
        /// <summary>
        /// Completed defaults to false; nothing here ties it to EndTime being set.
        /// </summary>
        public bool Completed { get; set; }
    }
}
