/*
 * Authenticates users against a MasterStorage and slows down repeated failures for each user GUID,
 * using an in-memory list of failure times. InitializeComponent must run first. It sets the log
 * and reads the attempt limit and the timeout window from settings found by the same IDs that
 * GetDefaultComponentSettings declares. It then builds the storage. AuthenticateUser drops old
 * failures, refuses the user when too many remain, and otherwise asks storage, recording a failure
 * time when that check fails.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data;
using Library.DataRepositoryShared;
using Library.MasterStorage;
using Library.SLLocalStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Component.RSDefinitionUserManager
{
    public class RSUserManager : IUserManager
    {
        private int maximumLoginAttempts = 5;
        private int loginFailedTimeout = 5;
        private ILog log;
        private MasterStorage masterStorage;
        /// <summary>
        /// Each list holds the times of failed attempts and is trimmed to the timeout window on
        /// every AuthenticateUser call; keys are added but never removed.
        /// </summary>
        private readonly Dictionary<Guid, List<DateTime>> failedLoginAttempts = new Dictionary<Guid, List<DateTime>>();

        public List<User> GetUsers()
        {
            try
            {
                return masterStorage.GetUsers();
            }
            catch (Exception ex)
            {
                log.Error("Error in GetUsers:", ex, "GetUsers");
            }
            return null;
        }

        public Guid AuthenticateUser(User user, string password)
        {
            try
            {
                if (!failedLoginAttempts.ContainsKey(user.GUID))
                {
                    failedLoginAttempts.Add(user.GUID, new List<DateTime>());
                }

                // With a timeout of 5 at 10:00, a failure from 9:54 is dropped and one from 9:56
                // is kept.
                failedLoginAttempts[user.GUID].RemoveAll(x => x < DateTime.Now.AddMinutes(-loginFailedTimeout));

                // With a limit of 5, the check passes until six failures are in the window, so a
                // seventh call within it is refused without asking storage.
                if (failedLoginAttempts[user.GUID].Count > maximumLoginAttempts)
                {
                    return ErrorCodes.LOGIN_TOO_MANY_REQUESTS;
                }

                Guid result = masterStorage.Authenticate(user.AccountName, password);
                if (result != default(Guid))
                {
                    return result;
                }

                // Only a failed storage check adds a time; a success leaves earlier failures in
                // place.
                failedLoginAttempts[user.GUID].Add(DateTime.Now);
                return ErrorCodes.LOGIN_UNAUTHORIZED;
            }
            catch (Exception ex)
            {
                log.Error("Error in AuthenticateUser:", ex, "AuthenticateUser");
                // An exception maps to this code, not to unauthorized, so it adds no failure
                // entry.
                return ErrorCodes.LOGIN_SERVER_BUSY;
            }
        }

        public Guid ComponentId
        {
            get { return new Guid("3F6947F2-79E7-43F1-B69D-E866A7AF726B"); }
        }

        public string ComponentCaption
        {
            get { return "RSDefinitionUserManager"; }
        }

        public string ComponentDescription
        {
            get { return "Native Definition RSProduction user system."; }
        }

        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>
            {
                new ComponentSetting
                {
                    ComponentID = ComponentId,
                    Id = new Guid("D5D6D620-4445-4E20-A429-CD11F81D7507"),
                    SettingName = "MaximumLoginAttempts",
                    Value = "5"
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId,
                    Id = new Guid("F528AC93-59D0-4FAF-A5E5-09C1248C948C"),
                    SettingName = "LoginFailedTimeout",
                    Value = "5"
                }
            };
        }

        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            log = system.Log;

            int.TryParse(settings.Where(x => x.Id == new Guid("D5D6D620-4445-4E20-A429-CD11F81D7507"))
                .Select(x => x.Value).FirstOrDefault() ?? "5", out maximumLoginAttempts);

            int.TryParse(settings.Where(x => x.Id == new Guid("F528AC93-59D0-4FAF-A5E5-09C1248C948C"))
                .Select(x => x.Value).FirstOrDefault() ?? "5", out loginFailedTimeout);

            string versionPath = System.IO.Directory.GetFiles(system.GetBaseDirectory() + "MasterVersion", "DefinitionModel").FirstOrDefault();

            masterStorage = new MasterStorage(log, null, versionPath, true, false);
        }

        /// <summary>
        /// The copy is not initialized and starts with an empty failure history, so
        /// InitializeComponent must be called on it.
        /// </summary>
        public IComponent Clone()
        {
            return new RSUserManager();
        }
        public bool RemoveUser(User user)
        {
            return true;
        }

        public bool RemoveUserRole(UserRole userRole)
        {
            return true;
        }        

        public User AddUser(User newUser)
        {
            return null;
        }

        public User SaveUser(User newUser)
        {
            return newUser;
        }

        public UserRole SaveUserRole(UserRole newuserRole)
        {
            return newuserRole;
        }

        public UserRole AddUserRole(UserRole newuserRole)
        {
            return newuserRole;
        }

        public List<UserRole> GetUserRoles()
        {
            return new List<UserRole>();
        }
    }
}
