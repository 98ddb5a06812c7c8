// The view interface the office tools module registers the start and search views under (the
// views are the XAML beside this file).
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic
{
    public interface IRSStartView : IView
    {
    }
}
