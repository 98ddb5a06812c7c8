// A tag that a dashboard lists for filtering its preview links.
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UX2020.ViewModel
{
    public class UITag
    {
        public IRSProxyItem Tag { get; set; }
    }
}
