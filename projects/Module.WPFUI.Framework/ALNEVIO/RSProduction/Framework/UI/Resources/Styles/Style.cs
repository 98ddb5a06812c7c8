// The environment the shared styles read their language and colours from; the office tools main
// view model sets it once the framework has started.
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Framework.UI.Resources.Styles
{
    public static class Style
    {
        public static IEnvironment Environment { get; set; }
    }
}
