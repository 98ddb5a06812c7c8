// Base of the settings the generated settings page lists (SettingItemTemplateSelector picks the
// generated setting template for it).
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings
{
    public class SettingBaseItem : PropertyChangedBase
    {
    }
}
