/*
 * Pairs a display name with a type name as two plain strings.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public class FilterItem
    {
        public string DisplayName { get; set; }

        public string TypeName { get; set; }
    }
}
