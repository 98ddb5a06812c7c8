/*
 * Runs the SQL-backed user manager, data manager and time series service where no database can be
 * reached, and checks the answers and log entries they give. Most tests build a component
 * directly: Settings overrides named defaults, and a mocked ISystemManager carries a Log the test
 * inspects. Other tests read state left by the ShippedInstallation fixture, which xUnit builds
 * once for the class and passes to the constructor. Its constructor waits for both failures before
 * any test reads them. Hash repeats the salted SHA-512 form a user manager stores. The definition
 * user manager test instead runs on a temp folder holding a definition model file.
 */
using DataManager = Component.RSDataManager.DataManager;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Component.RSDataManager;
using Component.SQLServerTimeSeriesService;
using Library.Data;
using Library.DataProxy.Model;
using Library.DataRepositoryShared;
using Moq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SQL Server components with no SQL Server: set up from their own default settings (the
    /// server address pointing at a closed port on this machine), or through the system manager on
    /// the shipped installation, whose SQL Server is this machine.
    /// </summary>
    public class SqlComponentsTests : IClassFixture<SqlComponentsTests.ShippedInstallation>
    {
        /// <summary>
        /// SQL Server's "host,port" address form: port 1 on loopback.
        /// </summary>
        const string ClosedServer = "127.0.0.1,1";
        readonly ShippedInstallation shipped;

        public SqlComponentsTests(ShippedInstallation shipped)
        {
            this.shipped = shipped;
        }

        /// <summary>
        /// The user manager, data manager and time series service initialised once by the system
        /// manager (the time series worker runs for the life of the process), with the time series
        /// service's first connection failure and that of a data manager save, waited for together.
        /// </summary>
        public class ShippedInstallation
        {
            public RSSystemManager.SystemManager Manager { get; } = new RSSystemManager.SystemManager();
            /// <summary>
            /// The order matters: tests take the data manager as Components[1] and the time series
            /// component as Components[2].
            /// </summary>
            public List<IComponent> Components { get; } = new List<IComponent> { new Component.RSUserManager.RSUserManager(), new DataManager(), new SQLServerTimeSeriesServiceComponent() };
            public List<IComponent> Loaded { get; }
            public ILogItem TimeSeriesFailure { get; }
            public Exception SaveFailure { get; }

            public ShippedInstallation()
            {
                Manager.Initialize(ServerStartTests.LayOutServer(true), 1);
                Loaded = Manager.InitializeComponents(Components);
                // The save runs on a task, so the polling below can go on while the save waits for
                // its connection.
                var save = Task.Run(() => ((DataManager)Components[1]).SaveDataItems(new List<BaseData> { new EntityData { Id = Guid.NewGuid(), EntityTypeId = Guid.NewGuid() } }));
                // Polls up to 900 times at 100 ms (about 90 seconds) and stops at the first log
                // item with this section.
                for (var i = 0; i < 900 && TimeSeriesFailure == null; i++, Thread.Sleep(100))
                    TimeSeriesFailure = ((Log)Manager.Log).Items.FirstOrDefault(x => x.Section == "SQLTimeSeries Initialize database");
                // Wait wraps the save's exception in an AggregateException; only its inner
                // exception is kept, and SaveFailure stays null if the save succeeded.
                try { save.Wait(); } catch (AggregateException e) { SaveFailure = e.InnerException; }
            }
        }

        static ISystemManager System(Log log, IUnityContainer container = null)
        {
            // A null container is replaced by a new, empty UnityContainer.
            return Mock.Of<ISystemManager>(x => x.Log == log && x.Container == (container ?? new UnityContainer()));
        }

        static List<ComponentSetting> Settings(IComponent component, params (string name, string value)[] values)
        {
            var settings = component.GetDefaultComponentSettings();
            // Single throws if a name is missing or appears twice, so a wrong setting name fails
            // the test at once.
            foreach (var (name, value) in values)
                settings.Single(x => x.SettingName == name).Value = value;
            return settings;
        }

        static Component.RSUserManager.RSUserManager UserManager(Log log, params (string, string)[] values)
        {
            var manager = new Component.RSUserManager.RSUserManager();
            manager.InitializeComponent(System(log), Settings(manager, values), 1);
            return manager;
        }

        static string Hash(string password)
        {
            using (var sha = SHA512.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes("PASSWORD_SALT_PLACEHOLDER" + password + (password[0] * 2))));
        }

        [Fact]
        public void UserManagerHashesANewUsersPasswordAndReportsTheMissingDatabase()
        {
            var log = new Log();
            var manager = UserManager(log, ("DBSQLServerURL", ClosedServer), ("DBDatabaseName", "RSProduction"));
            var user = new User { GUID = Guid.NewGuid(), AccountName = "op", Password = "s3cret" };

            // AddUser gives null on the database failure, yet the user's password has already been
            // replaced by its hash.
            Assert.Null(manager.AddUser(user));
            Assert.Equal(Hash("s3cret"), user.Password);
            Assert.Contains(log.Items, x => x.Type == LogItemType.Error && x.Section == "AddUser");
        }

        [Fact]
        public void UserManagerHashesTooShortPasswordsWithARandomValue()
        {
            var manager = UserManager(new Log());
            var first = new User { GUID = Guid.NewGuid(), Password = "x" };
            var second = new User { GUID = Guid.NewGuid(), Password = "x" };

            manager.AddUser(first);
            manager.AddUser(second);

            // Two users with the same one-character password get different stored values, so a
            // random value goes into each hash.
            Assert.NotEqual(first.Password, second.Password);
            // 88 characters is the Base64 length of a 64-byte SHA-512 digest.
            Assert.Equal(88, first.Password.Length);
        }

        [Fact]
        public void UserManagerAnswersBusyWhenTheDatabaseCannotBeRead()
        {
            var log = new Log();
            var manager = UserManager(log, ("DBSQLServerURL", ClosedServer));

            // An unreadable database is answered as busy, not as a wrong password; GetUsers then
            // gives null.
            Assert.Equal(ErrorCodes.LOGIN_SERVER_BUSY, manager.AuthenticateUser(new User { GUID = Guid.NewGuid(), AccountName = "op" }, "s3cret"));
            Assert.Null(manager.GetUsers());
            Assert.Contains(log.Items, x => x.Type == LogItemType.Error && x.Section == "AuthenticateUser");
        }

        [Fact]
        public void SystemManagerInitialisesTheShippedInstallationsSqlComponentsWhichLogTheMissingDatabase()
        {
            // Equal compares the lists item by item, so every component must have loaded, in the
            // same order.
            Assert.Equal(shipped.Components, shipped.Loaded);
            Assert.Same(shipped.Components[1], shipped.Manager.DefaultDataManager);
            Assert.Null(shipped.Manager.UserManager.GetUsers());
            Assert.Contains(((Log)shipped.Manager.Log).Items, x => x.Type == LogItemType.Error && x.Section == "GetUsers");
            // The container holds the concrete SQL Server service even though its database
            // connection failed.
            Assert.IsType<SQLServerTimeSeriesService>(shipped.Manager.Container.Resolve<ITimeSeriesService>());
            // The model metadata loads; what fails is the connection to the server on this machine.
            Assert.Contains("SqlException", shipped.TimeSeriesFailure?.Message);
        }

        [Fact]
        public void TimeSeriesComponentFallsBackToTheDataManagersDatabase()
        {
            var component = (SQLServerTimeSeriesServiceComponent)shipped.Components[2];
            Assert.Equal("127.0.0.1", component.DatabaseURL);
        }

        [Fact]
        public void TimeSeriesServiceAnswersUniversalTimeQueriesFromItsLocalTimeLog()
        {
            var service = shipped.Manager.Container.Resolve<ITimeSeriesService>();
            var start = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Local);
            // Value i is stored at start plus i minutes, so the window from minute 10 to minute 20
            // holds values 10 to 20.
            for (var i = 0; i < 40; i++)
                service.AddValue(start.AddMinutes(i), i, "line1");
            // Another series at minute 15 with value 99; queries for "line1" must not return it.
            service.AddValue(start.AddMinutes(15), 99, "line2");

            var local = service.GetValues(start.AddMinutes(10), start.AddMinutes(20), "line1").Select(x => x.Value).ToList();
            // The same window given in UTC must give the same values as the local one, so the
            // service converts UTC query times to its local log times.
            var universal = service.GetValues(start.AddMinutes(10).ToUniversalTime(), start.AddMinutes(20).ToUniversalTime(), "line1").Select(x => x.Value).ToList();

            Assert.Contains(15.0, local);
            Assert.DoesNotContain(99.0, local);
            Assert.DoesNotContain(30.0, local);
            Assert.Equal(local, universal);
        }
        static DataManager DataManager(params (string, string)[] values)
        {
            var manager = new DataManager();
            manager.InitializeComponent(System(new Log()), Settings(manager, values), 1);
            return manager;
        }

        [Fact]
        public void DataManagerSavesThroughItsModelAndPassesOnTheMissingDatabase()
        {
            // On a manager built from defaults, saving an empty list gives back an empty list.
            Assert.Empty(DataManager().SaveDataItems(new List<BaseData>()));
            // The model metadata loads; what fails is the connection to the server.
            var error = shipped.SaveFailure;
            // Walks the InnerException chain until it reaches a SqlException or the chain ends; a
            // null SaveFailure ends the walk with null, and the check then fails.
            for (; !(error is System.Data.SqlClient.SqlException) && error?.InnerException != null; error = error.InnerException) { }
            Assert.IsType<System.Data.SqlClient.SqlException>(error);
        }

        [Fact]
        public void DefinitionUserManagerLocksOutAfterTooManyFailedLogins()
        {
            var root = Path.Combine(Path.GetTempPath(), "definition-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root + "MasterVersion");
            // The definition model file is JSON whose fileRepositoryPath is the temp root without
            // its trailing separator.
            File.WriteAllText(root + "MasterVersion/DefinitionModel", "{\"fileRepositoryPath\": \"" + root.TrimEnd(Path.DirectorySeparatorChar) + "\"}");
            // GetBaseDirectory returns the temp root, where the manager finds
            // MasterVersion/DefinitionModel.
            var system = Mock.Of<ISystemManager>(x => x.Log == new Log() && x.GetBaseDirectory() == root);
            var manager = new Component.RSDefinitionUserManager.RSUserManager();
            // With MaximumLoginAttempts at 2, the expected results are three unauthorized answers,
            // then too many requests on the fourth attempt.
            var settings = Settings(manager, ("MaximumLoginAttempts", "2"));
            manager.InitializeComponent(system, settings, 1);
            var user = new User { GUID = Guid.NewGuid(), AccountName = "op" };

            Assert.Empty(manager.GetUsers());
            var results = Enumerable.Range(0, 4).Select(i => manager.AuthenticateUser(user, "s3cret")).ToList();
            Assert.Equal(new[] { ErrorCodes.LOGIN_UNAUTHORIZED, ErrorCodes.LOGIN_UNAUTHORIZED, ErrorCodes.LOGIN_UNAUTHORIZED, ErrorCodes.LOGIN_TOO_MANY_REQUESTS }, results);
            // A user with a new GUID but the same account name is not locked out, so the count
            // follows the user object given, not the account name.
            Assert.Equal(ErrorCodes.LOGIN_UNAUTHORIZED, manager.AuthenticateUser(new User { GUID = Guid.NewGuid(), AccountName = "op" }, "s3cret"));
        }
    }
}
