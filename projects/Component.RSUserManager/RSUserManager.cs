/*
 * Stores user accounts and roles in a SQL Server database through an Entity Framework context, and
 * checks logins against SHA-512 hashes of the password wrapped in a fixed prefix and a computed
 * suffix. InitializeComponent must run first: it sets the logger, the connection fields and the
 * lockout limits that every other member reads. Each data method rebuilds the connection string,
 * opens a fresh dbRSSystemEntities, and maps between tblUser/tblUserRole rows and User/UserRole
 * objects. On failure, a data method logs and returns null, false or an error GUID. Role lists are
 * kept as one string of GUIDs, each ended by ';', which AddUser and SaveUser write and GetUsers
 * parses back, while failed logins are counted in memory per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Library.Data;
using Library;
using Library.DataRepositoryShared;
using System.Security.Cryptography;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Component.RSUserManager
{
    public class RSUserManager : IUserManager
    {
        #region Private members
        /// <summary>
        /// Number of failures allowed inside the window; AuthenticateUser refuses only once the
        /// count exceeds it, so with 5 a sixth recorded failure is needed before the next attempt
        /// is refused.
        /// </summary>
        private int maximumLoginAttempts = 5;
        /// <summary>
        /// Length in minutes of the sliding window; failures older than this are dropped before
        /// each check.
        /// </summary>
        private int loginFailedTimeout = 5;
        /// <summary>
        /// Timestamps of wrong-password attempts keyed by user GUID; held only in this instance's
        /// memory, so it starts empty after Clone, and a successful login does not clear it.
        /// </summary>
        private readonly Dictionary<Guid, List<DateTime>> failedLoginAttempts = new Dictionary<Guid, List<DateTime>>();
        /// <summary>
        /// Assigned only by InitializeComponent; every catch block writes through it.
        /// </summary>
        private ILog _log;

        #region Settings for Connection
        /// <summary>
        /// Set by InitializeComponent and read each time ConnectionString is built, so they only
        /// affect later database calls.
        /// </summary>
        private bool _dbUseIntegratedSecurity = false;
        private bool _dbEncrypt = false;
        private bool _dbTrustServerCertificate = false;

        private const bool INTEGRATED_SECURITY_DEFAULT_VALUE = false;
        private const bool ENCRYPT_DEFAULT_VALUE = false;
        private const bool TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE = false;
        /// <summary>
        /// Matched against ComponentSetting.Id in InitializeComponent; the integrated-security ID
        /// is also published by GetDefaultComponentSettings.
        /// </summary>
        private const string INTEGRATED_SECURITY_SETTING_ID = "5a9c3405-d069-4cce-9a4e-8660e4617346";
        private const string ENCRYPT_SETTING_ID = "c8f3a1b2-4d5e-6f70-8192-a3b4c5d6e7f8";
        private const string TRUST_SERVER_CERTIFICATE_SETTING_ID = "d9e4b2c3-5e6f-7081-92a3-b4c5d6e7f809";
        #endregion

        #region Connection string
        /// <summary>
        /// Filled from component settings in InitializeComponent; being public, they can also be
        /// changed later, and the next ConnectionString read picks the change up.
        /// </summary>
        public string dbUserName;
        public string dbPassword;
        public string dbSQLServerURL;
        public string dbDatabaseName;

        /// <summary>
        /// Rebuilt on every read, so changes to the connection fields take effect on the next
        /// database call.
        /// </summary>
        private string ConnectionString
        {
            get
            {
                string xParams;
                // With integrated security, the user ID and password are left out entirely.
                // Otherwise the password is formatted by SqlConnectionStringBuilder, which quotes
                // it so that characters such as ';' inside it cannot split the string.
                if (this._dbUseIntegratedSecurity)
                    xParams = "Data Source=" + this.dbSQLServerURL + ";Initial Catalog=" + this.dbDatabaseName + ";Integrated Security=True;Persist Security Info=True;MultipleActiveResultSets=True";
                else
                    xParams = "Data Source=" + this.dbSQLServerURL + ";Initial Catalog=" + this.dbDatabaseName + ";Persist Security Info=True;User ID=" + this.dbUserName + ";" +
                        new System.Data.SqlClient.SqlConnectionStringBuilder { Password = this.dbPassword ?? "" }.ConnectionString + ";MultipleActiveResultSets=True";

                // Add encryption and trust server certificate options
                if (this._dbEncrypt)
                    xParams += ";Encrypt=True";

                if (this._dbTrustServerCertificate)
                    xParams += ";TrustServerCertificate=True";

                // Wraps the SQL string as an Entity Framework connection string pointing at the
                // embedded csdl/ssdl/msl model resources, the form that the
                // dbRSSystemEntities(string) constructor takes.
                string connectionString = new System.Data.EntityClient.EntityConnectionStringBuilder
                {
                    Metadata = "res://*/dbRSSystemUserTables.csdl|res://*/dbRSSystemUserTables.ssdl|res://*/dbRSSystemUserTables.msl",
                    Provider = "System.Data.SqlClient",
                    ProviderConnectionString = xParams
                }.ConnectionString;
                return connectionString;
            }
        }
        #endregion



        #endregion

        #region IUserManager

        /// <summary>
        /// Returns every user with the stored hash in Password, or null if the query or any row
        /// conversion throws.
        /// </summary>
        public List<User> GetUsers()
        {
            try
            {
                var users = new List<User>();
                var p = new dbRSSystemEntities(this.ConnectionString);

                var all = from d in p.tblUsers
                          select d;

                foreach (tblUser u in all)
                {
                    var user = new User();
                    user.AccountName = u.accountName;
                    user.DisplayName = u.displayName;
                    user.Password = u.password;
                    user.GUID = u.guid;

                    // Example: "guidA;guidB;" splits into guidA, guidB and an empty last piece,
                    // which the length check skips. A null roles column, or a piece that is not a
                    // valid GUID, throws, and the whole call then returns null.
                    var part = u.roles.Split(Convert.ToChar(";"));
                    foreach (var r in part)
                    {
                        if (r.Length > 1)
                        {
                            user.Roles.Add(new Guid(r));
                        }
                    }

                    users.Add(user);
                }

                return users;
            }
            catch (Exception e)
            {
                _log.Error("Error in GetUsers:", e, "GetUsers");
            }

            return null;
        }

        /// <summary>
        /// Lists all roles by name and GUID, or returns null if the query throws.
        /// </summary>
        public List<UserRole> GetUserRoles()
        {
            try
            {
                var users = new List<UserRole>();

                var p = new dbRSSystemEntities(this.ConnectionString);

                var all = from d in p.tblUserRoles
                          select d;

                foreach (tblUserRole u in all)
                {
                    var user = new UserRole();
                    user.Name = u.name;
                    user.GUID = u.guid;

                    users.Add(user);
                }


                return users;
            }
            catch (Exception e)
            {
                _log.Error("Error in GetUserRoles:", e, "GetUserRoles");
            }

            return null;
        }



        /// <summary>
        /// Returns the user's GUID on success or one of the ErrorCodes GUIDs, so callers compare
        /// the result against those codes. Only user.GUID locates the row; AccountName is used just
        /// in log text.
        /// </summary>
        public Guid AuthenticateUser(User user, string password)
        {

            try
            {
                dbRSSystemEntities ef = new dbRSSystemEntities(ConnectionString);
                object o;
                // If no row has this GUID, o stays null, dbUser.guid then throws, and the catch
                // returns LOGIN_SERVER_BUSY.
                ef.TryGetObjectByKey(new System.Data.EntityKey("dbRSSystemEntities.tblUsers", "guid", user.GUID), out o);
                var dbUser = (tblUser)o;




                if (!failedLoginAttempts.ContainsKey(dbUser.guid))
                {
                    failedLoginAttempts.Add(dbUser.guid, new List<DateTime>());
                }
                // Pruning before counting makes the limit apply to a sliding window of
                // loginFailedTimeout minutes.
                failedLoginAttempts[dbUser.guid].RemoveAll(x => x < DateTime.Now.AddMinutes(-loginFailedTimeout));

                // Trace with limit 5 and timeout 5: five wrong passwords give a count of 5, which
                // is not over the limit, so a sixth attempt is still checked and recorded. The
                // seventh within five minutes is refused without checking the password. Refusals
                // are not recorded, so access returns once the oldest failure ages out.
                if (failedLoginAttempts[dbUser.guid].Count > maximumLoginAttempts)
                {
                    _log.Information("Login attempt failed: LOGIN_TOO_MANY_REQUESTS. User: " + user.AccountName, "AuthenticateUser");
                    return ErrorCodes.LOGIN_TOO_MANY_REQUESTS;
                }
                else if (dbUser.password == this.xcrypt(password))
                {
                    // The comparison is against the stored hash, which AddUser and SaveUser
                    // produce with the same xcrypt call.
                    return dbUser.guid;
                }
                else
                {
                    failedLoginAttempts[dbUser.guid].Add(DateTime.Now);
                    _log.Information("Login attempt failed: LOGIN_UNAUTHORIZED. User: " + user.AccountName, "AuthenticateUser");
                    return ErrorCodes.LOGIN_UNAUTHORIZED;
                }
            }
            catch (Exception e)
            {
                _log.Error("Error in AuthenticateUser:", e, "AuthenticateUser");
                // Any exception, database errors included, maps to LOGIN_SERVER_BUSY.
                return ErrorCodes.LOGIN_SERVER_BUSY;
            }
        }

        /// <summary>
        /// Add a new user to the user manager.
        /// </summary>
        /// <param name="newUser"></param>
        /// <returns>Null if user could not be added.</returns>
        public User AddUser(User newUser)
        {
            // Each role GUID is followed by ';', the format GetUsers splits back apart.
            var newU = new tblUser();
            newU.roles = "";
            foreach (var role in newUser.Roles)
            {
                newU.roles += role.ToString() + ";";
            }

            newU.guid = newUser.GUID;
            newU.accountName = newUser.AccountName;
            newU.displayName = newUser.DisplayName;
            // Hashing runs before the try block, so an exception from xcrypt reaches the caller
            // instead of being logged. The caller's object receives the hash, so the returned User
            // holds the hash rather than the plain password.
            newU.password = this.xcrypt(newUser.Password);
            newUser.Password = newU.password;


            try
            {
                var ef = new dbRSSystemEntities(ConnectionString);
                ef.tblUsers.AddObject(newU);
                ef.SaveChanges();
                return newUser;
            }
            catch (Exception e)
            {
                _log.Error("Error in AddUser:", e, "AddUser");
            }

            return null;
        }

        /// <summary>
        /// Updates the row whose guid equals newUser.GUID, and returns null when no such row exists
        /// or saving fails. The query runs outside the try block, so connection errors reach the
        /// caller.
        /// </summary>
        public User SaveUser(User newUser)
        {
            var ef = new dbRSSystemEntities(this.ConnectionString);
            var user = (from x in ef.tblUsers
                        where x.guid == newUser.GUID
                        select x).FirstOrDefault();

            if (user != null)
            {
                user.roles = "";
                foreach (var role in newUser.Roles)
                {
                    user.roles += role.ToString() + ";";
                }

                user.accountName = newUser.AccountName;
                user.displayName = newUser.DisplayName;

                // A Password equal to the stored hash, such as one read back through GetUsers, is
                // kept as is; any other value is taken as a new plain password and hashed.
                if (newUser.Password != user.password)
                {
                    user.password = this.xcrypt(newUser.Password);
                    newUser.Password = user.password;
                }

                try
                {
                    ef.SaveChanges();
                    return newUser;
                }
                catch (Exception e)
                {
                    _log.Error("Error in SaveUser:", e, "SaveUser");
                }
            }

            return null;
        }

        /// <summary>
        /// Only the name is updated; returns null if no role has the GUID or saving fails.
        /// </summary>
        public UserRole SaveUserRole(UserRole newuserRole)
        {
            var ef = new dbRSSystemEntities(this.ConnectionString);
            var ur = (from x in ef.tblUserRoles
                      where x.guid == newuserRole.GUID
                      select x).FirstOrDefault();

            if (ur != null)
            {
                ur.name = newuserRole.Name;

                try
                {
                    ef.SaveChanges();
                    return newuserRole;
                }
                catch (Exception e)
                {
                    _log.Error("Error in SaveUserRole:", e, "SaveUserRole");
                }
            }

            return null;
        }

        /// <summary>
        /// Inserts a role with the caller's GUID and name; any failure, such as a duplicate key, is
        /// logged and returns null.
        /// </summary>
        public UserRole AddUserRole(UserRole newuserRole)
        {
            var ur = new tblUserRole();
            ur.name = newuserRole.Name;
            ur.guid = newuserRole.GUID;
            try
            {
                var ef = new dbRSSystemEntities(ConnectionString);
                ef.tblUserRoles.AddObject(ur);
                ef.SaveChanges();
                return newuserRole;
            }
            catch (Exception e)
            {
                _log.Error("Error in AddUserRole:", e, "AddUserRole");
            }
            return null;
        }

        /// <summary>
        /// Retrieves the unique ID for this component type.
        /// Always returns the same value.
        /// </summary>
        /// <returns>The Component ID</returns>
        public Guid ComponentId
        {
            get
            {
                return new Guid("{26bd86c6-54d9-41f3-a3d2-40598129d903}");
            }
        }

        /// <summary>
        /// Returns the component caption that identifies the component uniquely
        /// </summary>
        public string ComponentCaption
        {
            get
            {
                return "RSUserManager";
            }
        }

        /// <summary>
        /// Returns the component description for logging and UIs
        /// </summary>
        public string ComponentDescription
        {
            get
            {
                return "Native RSProduction user system.";
            }
        }

        /// <summary>
        /// An unknown GUID leaves o null, so DeleteObject throws; the exception is logged and the
        /// method returns false.
        /// </summary>
        public bool RemoveUser(User user)
        {
            try
            {
                var p = new dbRSSystemEntities(this.ConnectionString);
                object o;
                p.TryGetObjectByKey(new System.Data.EntityKey("dbRSSystemEntities.tblUsers", "guid", user.GUID), out o);
                p.tblUsers.DeleteObject((tblUser)o);
                p.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Error in RemoveUser:", e, "RemoveUser");
            }

            return false;
        }

        /// <summary>
        /// Same lookup and delete steps as RemoveUser, applied to the role set.
        /// </summary>
        public bool RemoveUserRole(UserRole userRole)
        {
            try
            {
                var p = new dbRSSystemEntities(this.ConnectionString);
                object o;
                p.TryGetObjectByKey(new System.Data.EntityKey("dbRSSystemEntities.tblUserRoles", "guid", userRole.GUID), out o);
                p.tblUserRoles.DeleteObject((tblUserRole)o);
                p.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Error in RemoveUserRole:", e, "RemoveUserRole");
            }

            return false;
        }

        /// <summary>
        /// Produces the stored form of a password: a SHA-512 hash over the UTF-8 bytes of a fixed
        /// prefix, the text, and the decimal value of twice the first character's code, returned as
        /// Base64 (88 characters for the 64-byte digest). Example: for "ab", 'a' is 97, so the
        /// hashed string ends in "ab194".
        /// </summary>
        private string xcrypt(string xText)
        {
            var xSha = new SHA512Managed();
            // Inputs of zero or one character are replaced by a random GUID string, so their hash
            // differs on every call and never matches a later login. A null input throws.
            if (xText.Length < 2)
                xText = Guid.NewGuid().ToString();

            string x = "PASSWORD_SALT_PLACEHOLDER" + xText + (xText[0] * 2).ToString();
            return System.Convert.ToBase64String(
                xSha.ComputeHash(
                System.Text.Encoding.UTF8.GetBytes(x)
                ));
        }

        /// <summary>
        /// Returns all component settings that can be configured on a component
        /// </summary>
        /// <returns></returns>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            // Default values, keyed by the same IDs InitializeComponent looks up.
            var ret = new List<ComponentSetting>();

            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid("fb85a801-0a68-49d6-ac64-d7b294fc9d5e"),
                SettingName = "DBUsername",
                Value = "sa"
            });

            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid("d3682c27-9693-4f2b-bd3a-827de5df6aec"),
                SettingName = "DBPassword",
                Value = ""
            });

            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid("295ba060-2b07-44f1-9321-9a9f2beb25c4"),
                SettingName = "DBSQLServerURL",
                Value = ""
            });

            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid("9f5ca123-27ee-4a23-8f44-ba59dba3bab6"),
                SettingName = "DBDatabaseName",
                Value = ""
            });

            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid("D5D6D620-4445-4E20-A429-CD11F81D7507"),
                SettingName = "MaximumLoginAttempts",
                Value = "5"
            });

            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid("F528AC93-59D0-4FAF-A5E5-09C1248C948C"),
                SettingName = "LoginFailedTimeout",
                Value = "5"
            });
            // string.Format yields "False", which bool.TryParse in InitializeComponent accepts.
            ret.Add(new ComponentSetting()
            {
                ComponentID = ComponentId,
                Id = new Guid(INTEGRATED_SECURITY_SETTING_ID),
                SettingName = "dbUseIntegratedSecurity",
                Value = string.Format("{0}", INTEGRATED_SECURITY_DEFAULT_VALUE)
            });

            return ret;
        }


        /// <summary>
        /// Each value falls back to the default shown when no setting carries its Id. If a lockout
        /// value is present but not an integer, int.TryParse leaves the field at 0. A limit of 0
        /// refuses logins after one failure, and a timeout of 0 drops failures at once. Integrated
        /// security is used when its setting is true, or when both user name and password are
        /// empty. Because a missing user name becomes "sa", that second case needs an explicitly
        /// empty user setting.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            _log = system.Log;

            this.dbUserName = settings.Where(x => x.Id == new Guid("fb85a801-0a68-49d6-ac64-d7b294fc9d5e")).Select(x => x.Value).FirstOrDefault() ?? "sa";
            this.dbPassword = settings.Where(x => x.Id == new Guid("d3682c27-9693-4f2b-bd3a-827de5df6aec")).Select(x => x.Value).FirstOrDefault() ?? "";
            this.dbSQLServerURL = settings.Where(x => x.Id == new Guid("295ba060-2b07-44f1-9321-9a9f2beb25c4")).Select(x => x.Value).FirstOrDefault() ?? "";
            this.dbDatabaseName = settings.Where(x => x.Id == new Guid("9f5ca123-27ee-4a23-8f44-ba59dba3bab6")).Select(x => x.Value).FirstOrDefault() ?? "";

            int.TryParse(settings.Where(x => x.Id == new Guid("D5D6D620-4445-4E20-A429-CD11F81D7507")).Select(x => x.Value).FirstOrDefault() ?? "5", out this.maximumLoginAttempts);
            int.TryParse(settings.Where(x => x.Id == new Guid("F528AC93-59D0-4FAF-A5E5-09C1248C948C")).Select(x => x.Value).FirstOrDefault() ?? "5", out this.loginFailedTimeout);
            bool integratedSecurity = false;
            bool.TryParse(settings.Where(x => x.Id == new Guid(INTEGRATED_SECURITY_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? String.Format("{0}", INTEGRATED_SECURITY_DEFAULT_VALUE),
                    out integratedSecurity);
            _dbUseIntegratedSecurity = (String.IsNullOrEmpty(dbUserName) && String.IsNullOrEmpty(dbPassword)) || integratedSecurity;
            bool dbEncrypt = false;
            bool.TryParse(settings.Where(x => x.Id == new Guid(ENCRYPT_SETTING_ID))
                        .Select(x => x.Value).FirstOrDefault() ?? String.Format("{0}", ENCRYPT_DEFAULT_VALUE), out dbEncrypt);
            _dbEncrypt = dbEncrypt;

            bool dbTrustServerCertificate = false;
            bool.TryParse(settings.Where(x => x.Id == new Guid(TRUST_SERVER_CERTIFICATE_SETTING_ID))
                        .Select(x => x.Value).FirstOrDefault() ?? String.Format("{0}", TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE), out dbTrustServerCertificate);
            _dbTrustServerCertificate = dbTrustServerCertificate;

        }

        /// <summary>
        /// Returns a new, uninitialized instance with an empty failure history; InitializeComponent
        /// must be called on it before use.
        /// </summary>
        public IComponent Clone()
        {
            return new RSUserManager();
        }

        #endregion
    }
}
