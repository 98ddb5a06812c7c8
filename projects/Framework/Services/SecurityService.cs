/*
 * Decides which rights a user has on a data item and returns them as a SecurityToken. The feature
 * handler taken from the environment must accept the item before anything else is granted. Menu
 * items are checked against the users listed on them and the members of their user groups. Any
 * other valid item gets read, write and execute rights. The one-argument overload uses the
 * environment's current user.
 */
using System;
using System.Linq;
using Library.DataProxy.Collections;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Utils;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class SecurityService : ISecurityService
    {
        #region Security fields
        IProductFeatureHandler featureHandler;
        IRSProxyItem systemUser;
        IUnityContainer container;
        ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment;
        #endregion

        #region Security properties
        IRSProxyItem SystemUser
        {
            // Reads environment.CurrentUser on every access, so rights follow whichever user the
            // environment holds at call time.
            get { return environment.CurrentUser; }
        }
        #endregion
        #region Security constructor
        public SecurityService(IUnityContainer container, ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment)
        {
            this.container = container;
            this.environment = environment;
            // The feature handler is fetched once here; a handler swapped in the environment later
            // is not picked up.
            featureHandler = environment.ProductFeatureHandler;
        }
        #endregion
        #region Security implementation

        public SecurityToken GetUserRights(IRSProxyItem item)
        {
            return GetUserRights(SystemUser, item);
        }
        public SecurityToken GetUserRights(dynamic user, IRSProxyItem item)
        {
            // The super-admin shortcut still needs a valid item; for an invalid item it falls
            // through to the next check and yields SecurityToken(false).
            if (RSInstances.RSSuperAdmin == user.ID && featureHandler.IsValid(item))
                return new SecurityToken(true);

            if (!featureHandler.IsValid(item))
                return new SecurityToken(false);

            // A match on either the entity type or the base type sends the item to the menu
            // membership checks.
            if (item.EntityTypeID == RSEntityTypes.RSMenuItem || item.BaseTypeID == RSEntityTypes.RSMenuItem)
                return HandleMenuItem(user, item);

            return new SecurityToken { CanExecute = true, CanRead = true, CanWrite = true };
        }

        static SecurityToken HandleMenuItem(dynamic user, IRSProxyItem item)
        {
            dynamic menuItem = item;

            if (menuItem.Users != null)
            {
                // Access is open only when Users is empty and UserGroups is absent or empty; an
                // empty Users list with non-empty groups still requires group membership.
                if (menuItem.Users.Count <= 0 && (!TypeHelper.PropertyExists(menuItem, "UserGroups") || ((RSReferenceCollectionBase)menuItem.UserGroups).Count == 0))
                    return new SecurityToken(true);

                foreach (dynamic securityRight in menuItem.Users)
                {
                    if (securityRight.ID == user.ID)
                        return new SecurityToken(true);
                }

                // Reached only when Users is non-null and holds no entry whose ID matches the
                // user's ID.
                if (TypeHelper.PropertyExists(menuItem, "UserGroups"))
                {
                    foreach (dynamic userGroup in menuItem.UserGroups)
                    {
                        foreach (dynamic groupUser in userGroup.Users)
                        {
                            if (groupUser.ID == user.ID)
                                return new SecurityToken(true);
                        }
                    }
                }
            }
            else
            {
                // A null Users collection places no restriction on the menu item.
                return new SecurityToken(true);
            }

            return new SecurityToken(false);
        }
        #endregion
    }


}
