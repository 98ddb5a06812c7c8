
/*
 * Three article tags pinned to the explicit values 9, 10 and 11.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public enum ArticleTag
    {
        Branch = 9,
        Broad = 10,
        Specific = 11,
    }
}
