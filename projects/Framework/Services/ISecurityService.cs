/*
 * Resolves a SecurityToken of rights on a proxy item, either for a given user or without one.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public interface ISecurityService
    {
        SecurityToken GetUserRights(object user, IRSProxyItem item);

        SecurityToken GetUserRights(IRSProxyItem item);
    }
}
