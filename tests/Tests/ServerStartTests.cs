/*
 * Tests start the server from a temporary folder laid out as the build lays it out. The folder
 * holds the built SystemManager and DataRepository assemblies and the shipped configuration for
 * installation 1. LayOutServer is also used by ServerClientTests. The tests check three things: a
 * start without the data repository assemblies throws, a full start runs until the data repository
 * step, and the system manager finds installation 1 and initialises only the component its
 * configuration names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Component.RSSystemComponent;
using Library.Data;
using Xunit;

namespace Tests
{
    public class ServerStartTests
    {
        // Lays out a server folder as the build does: the program folder two levels below the
        // installation configuration, with the built SystemManager and DataRepository beside it.
        internal static string LayOutServer(bool withDataRepository)
        {
            var repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "RSProduction.slnx"))) repo = Path.GetDirectoryName(repo.TrimEnd('/', '\\'));
            var built = Path.Combine(repo, "bin", "Server", "Program", "bin");
            // Each call gets its own uniquely named root, so tests never share a folder.
            var root = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
            // The returned program path ends in a separator, which the later "..", ".." lookup
            // relies on.
            var program = Path.Combine(root, "Program", "bin") + Path.DirectorySeparatorChar;
            foreach (var folder in new[] { "SystemManager", "DataRepository" })
            {
                Directory.CreateDirectory(Path.Combine(program, folder));
                // The DataRepository folder is still created and is only left empty.
                if (folder == "DataRepository" && !withDataRepository) continue;
                foreach (var dll in Directory.GetFiles(Path.Combine(built, folder), "*.dll"))
                    File.Copy(dll, Path.Combine(program, folder, Path.GetFileName(dll)));
            }
            Directory.CreateDirectory(Path.Combine(root, "InstallationConfiguration"));
            // The configuration sits in root/InstallationConfiguration, two levels above
            // root/Program/bin.
            File.Copy(Path.Combine(repo, "projects", "Server", "InstallationConfiguration", "1.config"), Path.Combine(root, "InstallationConfiguration", "1.config"));
            return program;
        }

        [Fact]
        public void StartWithoutDataRepositoryThrows()
        {
            var program = LayOutServer(false);
            Assert.Throws<NoNullAllowedException>(() => new RSProductionSystem(program));
        }

        [Fact]
        public void FullStartLoadsTheComponentsAndInitialisesTheInstallation()
        {
            var program = LayOutServer(true);
            // The component assembly is copied from the test output folder into the program's
            // Components folder.
            var built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Component.StandardOrderIntegration.dll");
            Directory.CreateDirectory(Path.Combine(program, "Components"));
            File.Copy(built, Path.Combine(program, "Components", "Component.StandardOrderIntegration.dll"));
            var console = Console.Out;
            var output = new StringWriter();
            // Console output is captured so its log lines can be checked; finally restores the
            // writer even when the start throws.
            Console.SetOut(output);
            Exception e;
            try
            {
                // No data store component is laid out, so the data repository's initialisation
                // stops the start after the components of installation 1 have been initialised.
                e = Record.Exception(() => new RSProductionSystem(program));
            }
            finally { Console.SetOut(console); }
            // it takes the data store from the initialised components, here none, and subscribes to it
            Assert.IsType<NullReferenceException>(e);
            // The stack trace must point into the data repository's initialisation, not to an
            // earlier failure.
            Assert.Contains("Datarepository.InitializeDataRepository", e.StackTrace);
            Assert.Contains(" : 1 : RSProductionSystem : Initializing installation", output.ToString());
            // This line shows the copied component was initialised for installation 1 before the
            // failure.
            Assert.Contains(" : 1 : PythonOrderIntegration : Initializing", output.ToString());
        }

        [Fact]
        public void SystemManagerInitialisesTheConfiguredComponentsOfTheShippedInstallation()
        {
            var program = LayOutServer(true);
            var manager = new RSSystemManager.SystemManager();
            // Only 1.config is laid out, so the list is expected to be just 1.
            var installations = manager.GetAllAvailableInstallationID(program);
            Assert.Equal(new List<long> { 1 }, installations);

            manager.Initialize(program, 1);
            // Taking the configured DefaultDataManager id makes this component the one the
            // configuration names.
            var configured = new TestComponent(manager.GetSystemConfiguration().DefaultDataManager);
            var other = new TestComponent(Guid.NewGuid());
            var loaded = manager.InitializeComponents(new List<IComponent> { configured, other });

            // The component with a random id is expected to be left out of the result.
            Assert.Equal(new List<IComponent> { configured }, loaded);
            Assert.Equal(1, configured.InitializedInstallation);
            Assert.Null(other.InitializedInstallation);
            // The new default setting is saved into the installation's configuration file.
            var file = File.ReadAllText(Path.Combine(program, "..", "..", "InstallationConfiguration", "1.config"));
            Assert.Contains(configured.SettingId.ToString(), file);
        }

        /// <summary>
        /// InitializedInstallation stays null until InitializeComponent runs, so it shows whether
        /// the manager initialised this component. Its one default setting uses a fresh SettingId,
        /// which is later searched for in the saved file.
        /// </summary>
        private class TestComponent : IComponent
        {
            public TestComponent(Guid id) { ComponentId = id; }
            public Guid ComponentId { get; }
            public Guid SettingId { get; } = Guid.NewGuid();
            public long? InitializedInstallation { get; private set; }
            public string ComponentCaption => "Test";
            public string ComponentDescription => "Test";
            public List<ComponentSetting> GetDefaultComponentSettings() => new List<ComponentSetting> { new ComponentSetting { ComponentID = ComponentId, Id = SettingId, SettingName = "Setting", Value = "1" } };
            public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID) { InitializedInstallation = installationID; }
            /// <summary>
            /// The clone keeps ComponentId but gets a new SettingId, and its
            /// InitializedInstallation is null.
            /// </summary>
            public IComponent Clone() => new TestComponent(ComponentId);
        }
    }
}
