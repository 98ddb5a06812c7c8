/*
 * Holds a Name, free-text OrderInfo, an OrderedQuantity as a double so fractional amounts fit, a
 * Completed flag and an Article Guid list.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("bb5ff47a-59b2-3244-a99d-b67166ae987e")]
    [GuidOvveride(TypeGuid = "bb5ff47a-59b2-3244-a99d-b67166ae987e")]
    public class PreparedProductionOrder
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<System.Guid> Article { get; set; }
        public bool Completed { get; set; }
        public double OrderedQuantity { get; set; }
        public string OrderInfo { get; set; }
    }
}
