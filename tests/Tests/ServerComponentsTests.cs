using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;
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
