/*
 * Holds one double Value, an ID and three Guid lists; nothing here fills or checks the lists,
 * which stay null until assigned.
 */
namespace DataRepositoryShared.RSPMigrationTypes
{
    [System.Runtime.InteropServices.Guid("1917733c-4ac8-3525-8a18-f2318b8bb0d4")]
    [GuidOvveride(TypeGuid = "1917733c-4ac8-3525-8a18-f2318b8bb0d4")]
    public class PreparedArticleSettings
    {
        public System.Guid ID { get; set; }
        public System.Collections.Generic.List<System.Guid> SettingType { get; set; }
        public double Value { get; set; }
        public System.Collections.Generic.List<System.Guid> ProducingUnit { get; set; }
        public System.Collections.Generic.List<System.Guid> Article { get; set; }
    }
}
