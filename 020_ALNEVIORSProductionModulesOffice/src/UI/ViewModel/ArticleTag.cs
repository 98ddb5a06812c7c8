using ALNEVIO.RSProduction.Module.DataModels.Internals;
using ALNEVIO.RSProduction.Modules.OfficeTools.DataModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View.WorkArea.Tag;
using ALNEVIO.RSProduction.Workflows.Production.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Values start at nine and are explicit, so renumbering changes any stored value.
    /// </summary>
    public enum ArticleTag
    {
        Branch = 9,
        Broad = 10,
        Specific = 11,
    }
}
