using System;
using System.Collections.Generic;

namespace Library.Data
{
    /// <summary>
    /// Manages users and roles.
    /// </summary>
    public interface IUserManager : IComponent
    {
        //Getting users
        List<User> GetUsers();

        //Getting Roles
        List<UserRole> GetUserRoles();

        //Verifies an user have access and returns the matchingguid for the user
        Guid AuthenticateUser(User user, string password);

        //Remove an user returns true if ok
        bool RemoveUser(User user);

        //Remove an user role returns true if ok
        bool RemoveUserRole(UserRole userRole);

        //Add a new user
        User AddUser(User newUser);

        //Save a user
        User SaveUser(User existingUser);

        //Add a new user role
        UserRole AddUserRole(UserRole newuserRole);

        //Save a user role
        UserRole SaveUserRole(UserRole existingUserRole);
    }
}
