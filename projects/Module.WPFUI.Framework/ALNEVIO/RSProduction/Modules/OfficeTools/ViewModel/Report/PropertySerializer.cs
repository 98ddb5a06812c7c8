/*
 * Declares an empty class with no members and no behavior.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public class PropertySerializer
    {
    }
}
