using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;
using Component.RSPluginManager;
using DataRepositoryShared.Data;
using Library.Data.Definition;
using Moq;
using StandardOrderIntegration;
using Unity;
using Xunit;

namespace Tests
{
    public class ServerComponentsTests
    {
        // The real system manager on a laid-out server folder (installation 1), initialising the
        // given components as the server does, with a server client that hands out the data model.
        private static RSSystemManager.SystemManager StartSystem(IDataModel model, params IComponent[] components)
        {
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            system.InitializeComponents(components.Concat(new IComponent[] { new TestServerClient(model) }).ToList());
            return system;
        }

        public class ScriptCode { public string Value { get; set; } }
        public interface IScriptItem { ScriptCode Code { get; } }

        [Fact]
        public void OrderIntegrationRunsTheReadScriptWhenNoIntegrationRecordsExist()
        {
            var script = new Mock<IRSProxyItem>();
            script.As<IScriptItem>().Setup(x => x.Code).Returns(new ScriptCode { Value = "read orders" });
            var model = new Mock<IDataModel>();
            model.Setup(x => x.GetItems(new Guid("8beb37bf-b359-4664-98f9-d996179a3031"), true)).Returns(new List<IRSProxyItem>());
            model.Setup(x => x.GetItem(IntegrationClass.ReadFileScriptGuid)).Returns(script.Object);
            var integration = new IntegrationClass();
            var system = StartSystem(model.Object, integration);
            var python = new Mock<IPythonHost>();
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
            Directory.CreateDirectory(Path.Combine(program, "MasterVersion"));
            File.Copy(Path.Combine(built, "MasterVersion", "Definitions.xml"), Path.Combine(program, "MasterVersion", "Definitions.xml"));
            var system = new RSSystemManager.SystemManager();
            system.Initialize(program, 1);

            var plugins = (PluginManager)Assert.Single(system.InitializeComponents(new List<IComponent> { new PluginManager() }));
            var items = plugins.GetAllDataItems();

            var definition = Assert.IsType<EntityDefinition>(Assert.Single(plugins.Definitions));
            Assert.Equal(new Guid("e9d80ee6-cced-4e83-81e8-1f1acaba145f"), definition.Id);
            Assert.Equal("Machine", definition.Caption);
            Assert.True(definition.Published);
            // The installation and the definition its part links to, with their fields.
            Assert.Equal(new[] { new Guid("700ba4e7-4e86-4df4-9158-87041a5a69e8"), definition.Id }, items.OfType<EntityData>().Select(x => x.Id));
            Assert.Contains(items.OfType<FieldData>(), x => x.EntityId == definition.Id && (string)x.DataValue == "Machine");
            plugins.GetChangedDataItems(new List<RSEntity>());
        }

        private class TestServerClient : IComponent, IServerClient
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
