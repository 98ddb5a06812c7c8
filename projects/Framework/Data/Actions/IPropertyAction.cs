/*
 * Contract for an action that computes a dynamic value from a proxy item.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Actions
{
    public interface IPropertyAction
    {
        dynamic Invoke(IRSProxyItem item);
    }
}
