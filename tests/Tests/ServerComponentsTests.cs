/*
 * Starts the real system manager on a freshly laid-out server folder for installation 1 and drives
 * server components through it: the order integration, the plugin manager, the definition manager,
 * the definition data manager and the sync hub with two WCF clients. The definition tests write
 * kept data files, a version zip or a JSON definition repository into the folder before
 * Initialize, so the components find them when they are initialised. Small helpers build the XML
 * entities, start the hub on a free port and supply a server client that hands out a mocked data
 * model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;
using Component.RSPluginManager;
using DataRepositoryShared.Data;
using Library.Data.Definition;
using Library.DataRepositoryShared;
using Moq;
using StandardOrderIntegration;
using Unity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// VersionId and PartId are the only state shared between tests; both keep the same value for
    /// the whole run.
    /// </summary>
    public class ServerComponentsTests
    {
        // The real system manager on a laid-out server folder (installation 1), initialising the
        // given components as the server does, with a server client that hands out the data model.
        private static RSSystemManager.SystemManager StartSystem(IDataModel model, params IComponent[] components)
        {
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            // The test server client is added after the given components so they can reach the
            // mocked model; the initialised list is dropped and the system is returned instead.
            system.InitializeComponents(components.Concat(new IComponent[] { new TestServerClient(model) }).ToList());
            return system;
        }

        /// <summary>
        /// Extra interface given to the script mock through Moq's As, so the script item carries
        /// its text in Code.Value.
        /// </summary>
        public class ScriptCode { public string Value { get; set; } }
        public interface IScriptItem { ScriptCode Code { get; } }

        [Fact]
        public void OrderIntegrationRunsTheReadScriptWhenNoIntegrationRecordsExist()
        {
            var script = new Mock<IRSProxyItem>();
            script.As<IScriptItem>().Setup(x => x.Code).Returns(new ScriptCode { Value = "read orders" });
            var model = new Mock<IDataModel>();
            // The lookup for this type id yields an empty list, which is the no-records case the
            // test name describes.
            model.Setup(x => x.GetItems(new Guid("8beb37bf-b359-4664-98f9-d996179a3031"), true)).Returns(new List<IRSProxyItem>());
            model.Setup(x => x.GetItem(IntegrationClass.ReadFileScriptGuid)).Returns(script.Object);
            var integration = new IntegrationClass();
            // The Python host mock is registered only after the components are initialised, so the
            // test expects the integration to resolve it when items are asked for.
            var system = StartSystem(model.Object, integration);
            var python = new Mock<IPythonHost>();
            // Running the script text with the integration as scope adds one order numbered 4711
            // to ReturnList, the only item GetAllItemsOfType is expected to return.
            python.Setup(x => x.ExecuteExpression("read orders", integration))
                .Callback(() => integration.ReturnList.Add(new IntegrationClass.OrderOperationImport { OrderNumber = "4711" }));
            system.Container.RegisterInstance(python.Object);

            var items = integration.GetAllItemsOfType(new List<Guid>());

            Assert.Equal("4711", Assert.IsType<IntegrationClass.OrderOperationImport>(Assert.Single(items)).OrderNumber);
        }

        [Fact]
        public void PluginManagerReadsTheBundledMasterDataWhenTheMasterServerCannotBeReached()
        {
            // The server's folder as the build lays it out, with the bundled master data and
            // master version that the plugin manager's build copies there.
            var program = ServerStartTests.LayOutServer(true);
            var built = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(built, "RSProduction.slnx"))) built = Path.GetDirectoryName(built.TrimEnd('/', '\\'));
            built = Path.Combine(built, "bin", "Server", "Program", "bin");
            File.Copy(Path.Combine(built, "MasterData.xml"), Path.Combine(program, "MasterData.xml"));
            // The MasterVersion folder must exist before File.Copy can write Definitions.xml into
            // it.
            Directory.CreateDirectory(Path.Combine(program, "MasterVersion"));
            File.Copy(Path.Combine(built, "MasterVersion", "Definitions.xml"), Path.Combine(program, "MasterVersion", "Definitions.xml"));
            var system = new RSSystemManager.SystemManager();
            system.Initialize(program, 1);

            // Assert.Single checks that exactly one component was initialised and returns it; the
            // cast reaches the PluginManager members.
            var plugins = (PluginManager)Assert.Single(system.InitializeComponents(new List<IComponent> { new PluginManager() }));
            var items = plugins.GetAllDataItems();

            var definition = Assert.IsType<EntityDefinition>(Assert.Single(plugins.Definitions));
            Assert.Equal(new Guid("e9d80ee6-cced-4e83-81e8-1f1acaba145f"), definition.Id);
            Assert.Equal("Machine", definition.Caption);
            Assert.True(definition.Published);
            // The installation and the definition its part links to, with their fields.
            Assert.Equal(new[] { new Guid("700ba4e7-4e86-4df4-9158-87041a5a69e8"), definition.Id }, items.OfType<EntityData>().Select(x => x.Id));
            Assert.Contains(items.OfType<FieldData>(), x => x.EntityId == definition.Id && (string)x.DataValue == "Machine");
            // Called with an empty change list only to show that it runs after the read.
            plugins.GetChangedDataItems(new List<RSEntity>());
        }

        // A kept data file: the installation, its part and an entity definition with this caption
        // linked to the part.
        private static (Guid installation, Guid definition) WriteKeptData(string path, string caption)
        {
            // Installation and definition get fresh ids on each call, while the part always uses
            // the shared PartId.
            Guid installation = Guid.NewGuid(), definition = Guid.NewGuid();
            // The definition's link field id is PartId's string with its first eight characters
            // replaced by a fixed prefix, so it changes each run yet stays tied to the part.
            File.WriteAllText(path, "<RSEntity FormatVersion=\"1\">" +
                Entity(installation, "d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3", Field("4476249b-a0e4-4eaa-a8d5-433c498622f0", "1")) +
                Entity(PartId, "821e8776-afde-42f2-be73-dd35ea465230", Reference("ef33cc94-c256-4602-b39c-c0337ac16acf", installation)) +
                Entity(definition, "71071d70-ab27-40a9-8690-f32ce6a6bc6b", Field("a97e7739-0841-4373-85af-9a9b0972d581", caption), Field("3a79a7b2-7583-41d8-964b-53e1d1d2a4a2", "True"),
                    Field("8a226685-59ce-496f-a213-c4fe59bc89be", "False"), Field("cebf364d-a260-4bcb-b819-94e9a5b386f5", "False"),
                    Reference("80401be1" + PartId.ToString().Substring(8), PartId)) + "</RSEntity>");
            return (installation, definition);
        }

        [Fact]
        public void PluginManagerWithTheMasterFileDisabledServesTheMasterDataWhenTheMasterServerCannotBeReached()
        {
            // The master data the server kept: the installation, its part and the entity
            // definition linked to the part.
            var program = ServerStartTests.LayOutServer(true);
            // The kept file serves as the master data, since none is copied from the build here.
            var (installation, definition) = WriteKeptData(Path.Combine(program, "MasterData.xml"), "Machine");
            var system = new RSSystemManager.SystemManager();
            system.Initialize(program, 1);
            // Added to the loaded configuration after Initialize and before InitializeComponents,
            // so the plugin manager receives it among its settings; a new PluginManager only
            // supplies the component id.
            system.GetSystemConfiguration().ComponentSettings.Add(new ComponentSetting { ComponentID = new PluginManager().ComponentId, Id = new Guid("2ce69869-4b08-46e8-b284-56a411d2ed38"), SettingName = "DisableMasterFile", Value = "True" });

            var plugins = (PluginManager)Assert.Single(system.InitializeComponents(new List<IComponent> { new PluginManager() }));

            Assert.Equal(definition, Assert.IsType<EntityDefinition>(Assert.Single(plugins.GetDefinitions())).Id);
        }

        [Fact]
        public void DefinitionManagerReadsTheDefinitionDataAndItsVersionWhenTheDefinitionServerCannotBeReached()
        {
            // The last definition data the server kept: the installation, its definition version
            // and its part; the version's zip holds the entity definition linked to the part.
            var program = ServerStartTests.LayOutServer(true);
            var installation = Guid.NewGuid();
            // The installation links to VersionId, the version entity carries the value v1, and
            // the part links back to the installation.
            File.WriteAllText(Path.Combine(program, "DefinitionData.xml"),
                "<RSEntity FormatVersion=\"1\">" +
                Entity(installation, "d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3", Field("4476249b-a0e4-4eaa-a8d5-433c498622f0", "1"), Reference("2e09fab3-16ae-4724-b1a3-d3a2a97c648b", VersionId)) +
                Entity(VersionId, "d98b2420-a6b2-466f-9eeb-49468518b092", Field("a8204e10-65de-4aa4-8ef8-acb930e0b23f", "v1")) +
                Entity(PartId, "821e8776-afde-42f2-be73-dd35ea465230", Reference("ef33cc94-c256-4602-b39c-c0337ac16acf", installation)) +
                "</RSEntity>");
            var definition = Guid.NewGuid();
            Directory.CreateDirectory(Path.Combine(program, "DefinitionVersions"));
            // Zip and entry are both named after the version's value v1; the entity definition is
            // written only there, not in DefinitionData.xml.
            using (var zip = System.IO.Compression.ZipFile.Open(Path.Combine(program, "DefinitionVersions", "v1.zip"), System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("v1.xml").Open()))
                writer.Write("<RSEntity FormatVersion=\"1\">" + Entity(definition, "71071d70-ab27-40a9-8690-f32ce6a6bc6b",
                    Field("a97e7739-0841-4373-85af-9a9b0972d581", "Order"), Field("3a79a7b2-7583-41d8-964b-53e1d1d2a4a2", "True"),
                    Field("8a226685-59ce-496f-a213-c4fe59bc89be", "False"), Field("cebf364d-a260-4bcb-b819-94e9a5b386f5", "True"),
                    Reference("80401be1" + PartId.ToString().Substring(8), PartId)) + "</RSEntity>");
            var system = new RSSystemManager.SystemManager();
            system.Initialize(program, 1);

            var manager = (Component.DefinitionManager.DefinitionManager)Assert.Single(system.InitializeComponents(new List<IComponent> { new Component.DefinitionManager.DefinitionManager() }));

            var read = Assert.IsType<EntityDefinition>(Assert.Single(manager.GetDefinitions()));
            Assert.Equal(definition, read.Id);
            Assert.Equal("Order", read.Caption);
            Assert.True(read.IsDimension);
            // The entity data holds the installation and then the definition read from the version
            // zip, in this order.
            Assert.Equal(new[] { installation, definition }, manager.GetAllDataItems().OfType<EntityData>().Select(x => x.Id));
        }

        [Fact]
        public void DefinitionManagerWithLocalDataServesItsDataBeforeItsDefinitionsAreAsked()
        {
            var program = ServerStartTests.LayOutServer(true);
            var (installation, definition) = WriteKeptData(Path.Combine(program, "DefinitionData.xml"), "Order");
            var system = new RSSystemManager.SystemManager();
            system.Initialize(program, 1);
            // Added to the configuration between Initialize and InitializeComponents, so the
            // definition manager starts with local data switched on.
            system.GetSystemConfiguration().ComponentSettings.Add(new ComponentSetting { ComponentID = RSEntityTypes.RSDefinitonManager, Id = new Guid("F611B5F1-742A-4B4B-BDCA-067874D080E0"), SettingName = "UseLocalData", Value = "True" });
            var manager = (Component.DefinitionManager.DefinitionManager)Assert.Single(system.InitializeComponents(new List<IComponent> { new Component.DefinitionManager.DefinitionManager() }));

            // Asked on a worker task so that a call which blocks while waiting for definitions
            // makes the ten-second wait fail instead of hanging the test run.
            var items = System.Threading.Tasks.Task.Run(() => manager.GetAllDataItems());

            Assert.True(items.Wait(10000));
            // With local data the part is expected among the entities as well, between the
            // installation and the definition.
            Assert.Equal(new[] { installation, PartId, definition }, items.Result.OfType<EntityData>().Select(x => x.Id));
        }

        [Fact]
        public void DefinitionManagerWithoutAnInstallationFailsWhenDataIsAsked()
        {
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            var manager = new Component.DefinitionManager.DefinitionManager();
            // Initialised by hand with installation id 0 instead of through InitializeComponents.
            manager.InitializeComponent(system, system.GetSystemConfiguration().ComponentSettings, 0);

            // Task.Wait wraps whatever the call throws in an AggregateException, which is what
            // Assert.Throws expects.
            Assert.Throws<AggregateException>(() => System.Threading.Tasks.Task.Run(() => manager.GetAllDataItems()).Wait(10000));
        }

        [Fact]
        public void DefinitionDataManagerServesTheDefinitionsOfTheBundledDefinitionModel()
        {
            // MasterVersion/DefinitionModel names the file repository; its definition folder
            // holds one entity definition as JSON.
            var definition = Guid.NewGuid();
            // The folder name is the entity type id plus _Entity; the JSON maps the definition's
            // id to an entity with four field values.
            var manager = DefinitionDataManagerReading("71071d70-ab27-40a9-8690-f32ce6a6bc6b_Entity", folder =>
                File.WriteAllText(Path.Combine(folder, definition + ".json"), "{\"" + definition + "\": {\"Id\": \"" + definition + "\", \"EntityTypeId\": \"71071d70-ab27-40a9-8690-f32ce6a6bc6b\", \"FieldData\": {" +
                "\"a97e7739-0841-4373-85af-9a9b0972d581\": {\"FieldDefinitionId\": \"a97e7739-0841-4373-85af-9a9b0972d581\", \"DataValue\": \"Shift\"}," +
                "\"3a79a7b2-7583-41d8-964b-53e1d1d2a4a2\": {\"FieldDefinitionId\": \"3a79a7b2-7583-41d8-964b-53e1d1d2a4a2\", \"DataValue\": \"True\"}," +
                "\"8a226685-59ce-496f-a213-c4fe59bc89be\": {\"FieldDefinitionId\": \"8a226685-59ce-496f-a213-c4fe59bc89be\", \"DataValue\": \"True\"}," +
                "\"cebf364d-a260-4bcb-b819-94e9a5b386f5\": {\"FieldDefinitionId\": \"cebf364d-a260-4bcb-b819-94e9a5b386f5\", \"DataValue\": \"False\"}}}}"));

            var read = Assert.IsType<EntityDefinition>(Assert.Single(manager.GetDefinitions()));
            Assert.Equal(definition, read.Id);
            Assert.Equal("Shift", read.Caption);
            Assert.True(read.IsReadOnly);
            Assert.Equal(definition, Assert.Single(manager.GetAllDataItems().OfType<EntityData>()).Id);
        }

        [Fact]
        public void DefinitionDataManagerTakesADefinitionWhoseBaseTypeHoldsNoValueAsItsOwnBase()
        {
            var definition = Guid.NewGuid();
            // Same layout as the previous test plus one field whose DataValue is null; the
            // definition is then expected to name itself as its BaseTypeId.
            var manager = DefinitionDataManagerReading("71071d70-ab27-40a9-8690-f32ce6a6bc6b_Entity", folder =>
                File.WriteAllText(Path.Combine(folder, definition + ".json"), "{\"" + definition + "\": {\"Id\": \"" + definition + "\", \"EntityTypeId\": \"71071d70-ab27-40a9-8690-f32ce6a6bc6b\", \"FieldData\": {" +
                "\"a97e7739-0841-4373-85af-9a9b0972d581\": {\"FieldDefinitionId\": \"a97e7739-0841-4373-85af-9a9b0972d581\", \"DataValue\": \"Shift\"}," +
                "\"15905af6-0360-4735-825f-aaa042f06126\": {\"FieldDefinitionId\": \"15905af6-0360-4735-825f-aaa042f06126\", \"DataValue\": null}," +
                "\"3a79a7b2-7583-41d8-964b-53e1d1d2a4a2\": {\"FieldDefinitionId\": \"3a79a7b2-7583-41d8-964b-53e1d1d2a4a2\", \"DataValue\": \"True\"}," +
                "\"8a226685-59ce-496f-a213-c4fe59bc89be\": {\"FieldDefinitionId\": \"8a226685-59ce-496f-a213-c4fe59bc89be\", \"DataValue\": \"False\"}," +
                "\"cebf364d-a260-4bcb-b819-94e9a5b386f5\": {\"FieldDefinitionId\": \"cebf364d-a260-4bcb-b819-94e9a5b386f5\", \"DataValue\": \"False\"}}}}"));

            var read = Assert.IsType<EntityDefinition>(Assert.Single(manager.GetDefinitions()));
            Assert.Equal(definition, read.BaseTypeId);
        }

        [Fact]
        public void DefinitionDataManagerServesTwoReferenceFieldDefinitionsWithoutEndpoints()
        {
            // The bundled definition model holds two plain reference field definitions, neither
            // with an endpoint id.
            var flags = new[] { RSEntityTypes.RSFieldDefinition_Published, RSEntityTypes.RSFieldDefinition_IsManyReference, RSEntityTypes.RSFieldDefinition_IsCaption,
                RSEntityTypes.RSFieldDefinition_IsRequired, RSEntityTypes.RSFieldDefinition_IsUnique, RSEntityTypes.RSFieldDefinition_IsAction, RSEntityTypes.RSFieldDefinition_IsWorkFlow,
                RSEntityTypes.RSFieldDefinition_IsCalculatedField, RSEntityTypes.RSFieldDefinition_AutoGenerateField, RSEntityTypes.RSFieldDefinition_IsManyReferenceEndPoint,
                RSEntityTypes.RSFieldDefinition_IsReadOnly, RSEntityTypes.RSFieldDefinition_AutoGenerateFieldEndPoint };
            // Field definitions go in a folder named after the field definition type id plus
            // _FieldDefinition.
            var manager = DefinitionDataManagerReading(RSEntityTypes.RSFieldDefinition + "_FieldDefinition", folder =>
            {
                for (var i = 0; i < 2; i++)
                {
                    // Every flag in the list starts as the string False; the three fields set next
                    // override or add the values that make it a reference.
                    var field = new RSEntity { Id = Guid.NewGuid(), EntityTypeId = RSEntityTypes.RSFieldDefinition, FieldData = flags.ToDictionary(x => x, x => new RSField { FieldDefinitionId = x, DataValue = "False" }) };
                    field.FieldData[RSEntityTypes.RSFieldDefinition_IsReference] = new RSField { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_IsReference, DataValue = "True" };
                    // Entity type and data type are written as lists of ids, and no endpoint field
                    // is set, so EndPointId is expected to stay Guid.Empty.
                    field.FieldData[RSEntityTypes.RSFieldDefinition_EntityTypeId] = new RSField { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_EntityTypeId, DataValue = new List<Guid> { Guid.NewGuid() } };
                    field.FieldData[RSEntityTypes.RSFieldDefinition_DataTypeId] = new RSField { FieldDefinitionId = RSEntityTypes.RSFieldDefinition_DataTypeId, DataValue = new List<Guid> { RSEntityTypes.RSReference } };
                    // TypeNameHandling.Arrays writes the type name for arrays and lists, so the
                    // list values keep their type when read back.
                    File.WriteAllText(Path.Combine(folder, field.Id + ".json"), Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<Guid, RSEntity> { { field.Id, field } },
                        new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Arrays }));
                }
            });

            // Both written definitions must come back as references without an endpoint, so a
            // count of 2.
            Assert.Equal(2, manager.GetDefinitions().OfType<FieldDefinition>().Count(x => x.IsReference && x.EndPointId == Guid.Empty));
        }

        /// <summary>The definition data manager initialised as the server does, on a definition repository whose entity folder <paramref name="write"/> fills.</summary>
        static Component.DefinitionDataManager.DefinitionDataManager DefinitionDataManagerReading(string entityFolder, Action<string> write)
        {
            var program = ServerStartTests.LayOutServer(true);
            var repository = Path.Combine(program, "Definitions");
            var folder = Path.Combine(repository, "Definition", "RSEntities", entityFolder);
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.Combine(program, "MasterVersion"));
            // DefinitionModel is a small JSON file whose fileRepositoryPath points the manager at
            // the Definitions folder created above.
            File.WriteAllText(Path.Combine(program, "MasterVersion", "DefinitionModel"), "{\"fileRepositoryPath\": \"" + repository + "\"}");
            // The caller's files are written before Initialize, so they exist when the manager is
            // initialised.
            write(folder);
            var system = new RSSystemManager.SystemManager();
            system.Initialize(program, 1);
            return (Component.DefinitionDataManager.DefinitionDataManager)Assert.Single(system.InitializeComponents(new List<IComponent> { new Component.DefinitionDataManager.DefinitionDataManager() }));
        }

        /// <summary>The sync hub started as the server's component, on a free port of this machine.</summary>
        internal static Component.RSServerSyncClient StartHub(out RSSystemManager.SystemManager system, out int port)
        {
            system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            // A listener on port 0 lets the operating system choose a free port; it is read and
            // released so the hub can bind it.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var hub = new Component.RSServerSyncClient();
            var settings = hub.GetDefaultComponentSettings();
            // Only PortNumber is changed in the hub's default settings before it is initialised
            // for installation 1.
            settings.Single(x => x.SettingName == "PortNumber").Value = port.ToString();
            hub.InitializeComponent(system, settings, 1);
            // Switched on after initialisation so the hub accepts incoming changes in the tests.
            hub.RecieveChanges = true;
            return hub;
        }

        [Fact]
        public void SyncHubHandsAChangeOnToTheOtherClientsAndReportsItsSaveToItsSource()
        {
            var hub = StartHub(out _, out _);
            var toSave = new List<ChangeBase>();
            hub.ChangeRecievedEvent += (sender, e) => toSave.Add(e.Change);
            Guid source = Guid.NewGuid(), other = Guid.NewGuid();
            // The other client checks in before the change arrives; its first check-in must report
            // a new client.
            Assert.True(hub.ClientCheckIn(other, DateTime.Now, 1, new List<Guid>()).IsNewClient);

            var change = new ChangeBase { Id = Guid.NewGuid(), SourceClientID = source, EntityInstanceID = Guid.NewGuid(), FieldID = Guid.NewGuid(), Value = "7" };
            hub.AddNewChangeItems(new List<ChangeBase> { change }, 1);

            // The hub raises ChangeRecievedEvent with the same change object it was given.
            Assert.Same(change, Assert.Single(toSave));
            Assert.Equal(change.Id, Assert.Single(hub.ClientCheckIn(other, DateTime.Now, 1, new List<Guid>()).NotSeenChanges).Id);
            // Listing the change id as seen makes the next check-in return no unseen changes.
            Assert.Empty(hub.ClientCheckIn(other, DateTime.Now, 1, new List<Guid> { change.Id }).NotSeenChanges);
            hub.ReportSavedChanges(new List<Guid> { change.Id });
            // After the save is reported, the source client's check-in message carries one update
            // for the change with EventType 1.
            var update = Assert.Single(hub.CreateCheckInMessage(source, DateTime.Now).ChangeUpdates);
            Assert.Equal(change.Id, update.ChangeID);
            Assert.Equal(1, update.EventType);
            hub.Disconnect();
        }

        [Fact]
        public void SyncHubAnswersTheProjectsWcfClient()
        {
            var hub = StartHub(out var system, out var port);
            // The user manager and the data repository as the server hands them to the hub.
            var user = new User { GUID = Guid.NewGuid(), AccountName = "op" };
            var users = new Mock<IUserManager>();
            users.Setup(x => x.GetUsers()).Returns(new List<User> { user });
            // Authentication yields the user's GUID only for the one accepted password; every
            // other password gives LOGIN_UNAUTHORIZED.
            users.Setup(x => x.AuthenticateUser(user, It.IsAny<string>())).Returns<User, string>((u, p) => p == "s3cret" ? u.GUID : ErrorCodes.LOGIN_UNAUTHORIZED);
            ((ISyncClient)hub).UserManager = users.Object;
            Guid machine = Guid.NewGuid(), name = Guid.NewGuid();
            var manager = new Mock<IComponent>();
            // The data manager mock is an IComponent that also answers IDataManager.GetDefinitions
            // with a Machine entity and its Name field.
            manager.As<IDataManager>().Setup(x => x.GetDefinitions()).Returns(new List<BaseDefinition>
            {
                new EntityDefinition { Id = machine, BaseTypeId = machine, Caption = "Machine", Published = true },
                new FieldDefinition { Id = name, EntityTypeId = machine, Caption = "Name", Published = true },
            });
            // The repository is initialised with the data manager and the hub for installation 1,
            // which connects the hub to the definitions.
            new Datarepository().InitializeDataRepository(system, new List<IComponent> { manager.Object, hub }, 1);
            var container = new UnityContainer();
            container.RegisterInstance(Mock.Of<ALNEVIO.RSProduction.Framework.Infrastructure.IClientStatisticService>());
            // The WCF client's container holds only the client statistic service mock.
            var client = new SyncClientWCF.WCFClient(container, null, new ALNEVIO.RSProduction.Framework.Infrastructure.Log());

            try
            {
                // Connecting asks for the installation number, the settings and the version.
                client.StartConnection(Guid.NewGuid(), 1, "127.0.0.1:" + port, null, 60000);

                Assert.True(client.ConnectionActive);
                Assert.Equal(ErrorCodes.LOGIN_UNAUTHORIZED, client.AuthenticateUser("op", "wrong"));
                // Both plain and zipped definition calls must yield the Machine entity with its
                // Name column.
                Assert.Equal("Name", client.GetDefinitionsFromHub(client.Hub).Single(x => x.ID == machine).Columns[name].Caption);
                Assert.Equal("Name", client.GetZippedDefinitionsFromHub(client.Hub).Single(x => x.ID == machine).Columns[name].Caption);
                // The first check-in finds that the hub answers both check-ins; the next one takes the
                // hub's change in its wire form.
                client.SendCheckInMessageToHub(client.Hub, DateTime.Now, new List<Guid>());
                // The change is added between the two check-ins, so only the second one can carry
                // it.
                hub.AddNewChangeItems(new List<ChangeBase> { new ChangeBase { Id = Guid.NewGuid(), SourceClientID = Guid.NewGuid(), EntityInstanceID = Guid.NewGuid(), FieldID = name, Value = "7" } }, 1);
                Assert.Equal("7", Assert.Single(client.SendCheckInMessageToHub(client.Hub, DateTime.Now, new List<Guid>()).NotSeenChanges).Value);
            }
            finally
            {
                // Runs even when an assert fails, so the client and the hub release the port and
                // their channels.
                client.Disconnect();
                hub.Disconnect();
            }
        }

        [Fact]
        public void WcfClientsConnectedToTheHubReportTheConnectionWhenAskedToConnectAgain()
        {
            var hub = StartHub(out _, out var port);
            var container = new UnityContainer();
            container.RegisterInstance(Mock.Of<ALNEVIO.RSProduction.Framework.Infrastructure.IClientStatisticService>());
            // Two client kinds are checked against the same hub in turn.
            var clients = new RSClient[]
            {
                new SyncClientWCF.WCFClient(container, null, new ALNEVIO.RSProduction.Framework.Infrastructure.Log()),
                new Library.Syncronization.WCF.WCFClient(null, new ALNEVIO.RSProduction.Framework.Infrastructure.Log(), false),
            };
            try
            {
                foreach (var client in clients)
                {
                    client.StartConnection(Guid.NewGuid(), 1, "127.0.0.1:" + port, null, 60000);
                    // The channel opened by the start is kept and reported as connected.
                    Assert.True(client.ConnectToHub(client.Hub));
                }
            }
            finally
            {
                // Each client is disconnected before the hub, also when an assert has failed.
                foreach (var client in clients)
                    client.Disconnect();
                hub.Disconnect();
            }
        }

        static readonly Guid VersionId = Guid.NewGuid(), PartId = Guid.NewGuid();
        /// <summary>
        /// Values are concatenated unescaped into the XML, so ids and values must contain no quotes
        /// or angle brackets.
        /// </summary>
        static string Entity(Guid id, string type, params string[] fields) => "<RSEntity Id=\"" + id + "\" EntityTypeId=\"" + type + "\"><FieldData>" + string.Concat(fields) + "</FieldData></RSEntity>";
        static string Field(string id, string value) => "<RSField FieldDefinitionId=\"" + id + "\" DataValue=\"" + value + "\" />";
        /// <summary>
        /// Marks the field as a reference whose value is the given id.
        /// </summary>
        static string Reference(string id, Guid value) => "<RSField FieldDefinitionId=\"" + id + "\" IsReference=\"True\" DataValue=\"" + value + "\" />";

        /// <summary>
        /// Server client used by StartSystem: it hands out the model it was built with, Clone keeps
        /// that model, and its Initialize and InitializeComponent do nothing.
        /// </summary>
        internal class TestServerClient : IComponent, IServerClient
        {
            private readonly object model;
            public TestServerClient(object model) { this.model = model; }
            public Guid ComponentId => new Guid("66ded596-fcee-4762-9258-09769d567a99");
            public string ComponentCaption => "ServerClient";
            public string ComponentDescription => "ServerClient";
            public List<ComponentSetting> GetDefaultComponentSettings() => new List<ComponentSetting>();
            public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID) { }
            public IComponent Clone() => new TestServerClient(model);
            public void Initialize(IDataStore store) { }
            public object GetDataModel() => model;
        }
    }
}
