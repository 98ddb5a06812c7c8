/*
 * Pushes user and user-role entity edits from the data layer into the user manager, then copies
 * each resulting password back into the data model. SaveUsers splits the entities into existing
 * ones (a non-empty EntityKey and an Id the manager already knows as a GUID) and new ones. It adds
 * new users, removes disabled ones and applies field changes, then does the same for roles, and
 * returns every touched entity id. UpdateDataModelUserPassword runs after each user add or save so
 * the data model item gets the manager's password. SaveSystemFields stores nothing and only
 * collects change ids.
 */
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Library.Data
{
    public partial class Datarepository : IDataRepository
    {
        /// <summary>
        /// userEntities holds both users and roles, told apart by EntityTypeId, and userFields
        /// holds their values keyed by EntityId and FieldDefinitionId. Users are handled before
        /// roles, so a role created in the same call is added after the users that reference it.
        /// </summary>
        private List<Guid> SaveUsers(List<EntityData> userEntities, IEnumerable<FieldData> userFields)
        {
            // The join keeps the entity side, so the list holds EntityData items whose Id matched
            // a manager user GUID, not User objects.
            var previousUsers = userEntities.Where(x => !string.IsNullOrEmpty(x.EntityKey)).Join(_userManager.GetUsers(), x => x.Id, x => x.GUID, (s, i) => s).ToList();

            // Role entities are excluded here because the role steps further down handle them.
            var newUsers = userEntities.Where(x => string.IsNullOrEmpty(x.EntityKey) && x.EntityTypeId != global::DataRepositoryShared.RSEntityTypes.RSUserRole).Except(previousUsers).ToList();

            // Add new users to system
            foreach (var newUser in newUsers)
            {
                var fieldsToSave = userFields.Where(x => x.EntityId == newUser.Id);

                // A missing field gives an empty string, or an empty role list in the roles lookup
                // below; a DataValue of another type makes the cast throw.
                var userName = fieldsToSave.Where(x => x.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_UserName).Select(x => (string)x.DataValue).FirstOrDefault() ?? "";
                var displayName = fieldsToSave.Where(x => x.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_DisplayName).Select(x => (string)x.DataValue).FirstOrDefault() ?? "";
                var password = fieldsToSave.Where(x => x.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_Password).Select(x => (string)x.DataValue).FirstOrDefault() ?? "";
                var roleIds = fieldsToSave.Where(x => x.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_UserRoles).Select(x => (List<Guid>)x.DataValue).FirstOrDefault() ?? new List<Guid>(); ;

                // The entity Id becomes the user GUID, which every later lookup by GUID depends
                // on.
                var newUserObject = _userManager.AddUser(new User { AccountName = userName, DisplayName = displayName, Password = password, GUID = newUser.Id, Roles = roleIds });

                // The object returned by AddUser is passed on, not the request, so the data model
                // gets the password the manager actually stored.
                UpdateDataModelUserPassword(newUserObject);
            }

            // Delete deleted users
            foreach (var user in previousUsers.Where(x => x.Disabled))
            {
                var removedUser = _userManager.GetUsers().Where(x => x.GUID == user.Id).FirstOrDefault();
                if (removedUser != null)
                {
                    _userManager.RemoveUser(removedUser);
                }
            }

            // Update Changed users
            foreach (var field in userFields.Where(x => !newUsers.Any(y => y.Id == x.EntityId)))
            {
                var changedUser = _userManager.GetUsers().Where(x => x.GUID == field.EntityId).FirstOrDefault();

                // Fields whose EntityId matches no user, such as role fields, are ignored here.
                if (changedUser != null)
                {
                    if (field.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_DisplayName)
                        changedUser.DisplayName = (string)field.DataValue;
                    if (field.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_UserName)
                        changedUser.AccountName = (string)field.DataValue;
                    if (field.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_Password)
                        changedUser.Password = (string)field.DataValue;
                    if (field.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_UserRoles)
                        changedUser.Roles = (List<Guid>)field.DataValue;

                    var SavedUser = _userManager.SaveUser(changedUser);

                    UpdateDataModelUserPassword(SavedUser);
                }
            }

            // Update Changed Referenced user roles
            foreach (var userRoleReference in userFields.Where(x => x.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUser_UserRoles))
            {
                var currentReferencedUsers = _userManager.GetUsers().Where(x => x.Roles.Contains(userRoleReference.EntityId));
                var updatedReferencedUsers = _userManager.GetUsers().Where(x => (bool)x.Roles?.Contains(userRoleReference.EntityId));

                foreach (var updatedUser in updatedReferencedUsers.Where(x => !currentReferencedUsers.Any(y => y.GUID == x.GUID)))
                {
                    updatedUser.Roles.Add(userRoleReference.EntityId);
                    _userManager.SaveUser(updatedUser);
                }

                foreach (var currentUser in currentReferencedUsers.Where(x => !updatedReferencedUsers.Any(y => y.GUID == x.GUID)))
                {
                    currentUser.Roles.Remove(userRoleReference.EntityId);
                    _userManager.SaveUser(currentUser);
                }
            }

            // Add User roles
            var previousUserRoles = userEntities.Where(x => !string.IsNullOrEmpty(x.EntityKey)).Join(_userManager.GetUserRoles(), x => x.Id, x => x.GUID, (s, i) => s).ToList();
            // New roles are keyless entities of the role type; their name defaults to an empty
            // string when no name field is present.
            var newUserRoles = userEntities.Where(x => string.IsNullOrEmpty(x.EntityKey) && x.EntityTypeId == global::DataRepositoryShared.RSEntityTypes.RSUserRole).Except(previousUserRoles).ToList();

            foreach (var userRole in newUserRoles)
            {
                var roleName = userFields.Where(x => x.EntityId == userRole.Id).Where(x => x.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUserRole_Name).Select(x => (string)x.DataValue).FirstOrDefault() ?? "";
                _userManager.AddUserRole(new UserRole { GUID = userRole.Id, Name = roleName });
            }

            // Delete deleted user roles
            foreach (var userRole in previousUserRoles.Where(x => x.Disabled))
            {
                var removedUserRole = _userManager.GetUserRoles().Where(x => x.GUID == userRole.Id).FirstOrDefault();
                if (removedUserRole != null)
                {
                    _userManager.RemoveUserRole(removedUserRole);
                }
            }

            // Update Changed user roles
            foreach (var field in userFields.Where(x => x.EntityTypeId == global::DataRepositoryShared.RSEntityTypes.RSUserRole && !newUserRoles.Any(y => y.Id == x.EntityId)))
            {
                var changedUserRole = _userManager.GetUserRoles().Where(x => x.GUID == field.EntityId).FirstOrDefault();

                if (changedUserRole != null)
                {
                    if (field.FieldDefinitionId == global::DataRepositoryShared.RSEntityTypes.RSUserRole_Name)
                        changedUserRole.Name = (string)field.DataValue;

                    _userManager.SaveUserRole(changedUserRole);
                }
            }

            // Returns each distinct id from both sources; for example, entity ids {A,B} and field
            // ids {B,C} give A, B, C.
            return userFields.Select(x => x.EntityId).Union(userEntities.Select(x => x.Id)).ToList();
        }
        /// <summary>
        /// The item is dynamic, so Password and Disabled are resolved at run time. Nothing is saved
        /// when no item exists for the GUID or the passwords already match.
        /// </summary>
        private void UpdateDataModelUserPassword(User newUser)
        {
            dynamic userItem = DataModel.GetItem(newUser.GUID);

            var passwordIsUpdated = (userItem != null) && (userItem.Password != newUser.Password);

            if (passwordIsUpdated)
            {
                try
                {
                    // If the setter throws, the item is marked Disabled instead, and it is still
                    // saved below.
                    userItem.Password = newUser.Password;
                }
                catch (Exception ex) // Password error, Disable user
                {
                    _log.Error($"Unable to validate password of user. Deleting the user. {ex.Message}", nameof(UpdateDataModelUserPassword));
                    userItem.Disabled = true;
                }
                DataModel.Save(userItem);
            }
        }
        /// <summary>
        /// Returns the ChangeGuid of each field in input order, including duplicates.
        /// </summary>
        private List<Guid> SaveSystemFields(List<FieldData> systemFields)
        {
            return systemFields.Select(x => x.ChangeGuid).ToList();
        }
    }
}
