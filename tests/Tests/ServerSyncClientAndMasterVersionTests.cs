using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using Component.MasterVersion;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;
using Moq;
using Unity;
using Xunit;

namespace Tests
{
    public class ServerSyncClientAndMasterVersionTests
    {
        public interface IVersionItem { string Name { get; } bool FileCreated { get; set; } string FileName { get; set; } DateTime CreateDate { get; set; } }

        [Fact]
        public void MasterVersionCreatorZipsTheModelForAVersionWithoutFileAndMarksItCreated()
        {
            var machine = Item();
            var model = VersionModel(out var version, machine);

            var zip = CreateVersion(model, new Mock<IPythonHost>().Object);

            model.Verify(x => x.Save((IRSProxyItem)version));
            Assert.True(version.FileCreated);
            Assert.Equal(version.FileName + ".zip", Path.GetFileName(zip.Key));
            Assert.Equal(version.CreateDate.Ticks.ToString(), version.FileName);
            Assert.Contains(machine.ID.ToString(), zip.Value);
        }

        [Fact]
        public void MasterVersionCreatorZipsWhatTheBeforeSerializationScriptReturnsInsteadOfTheWholeModel()
        {
            IRSProxyItem kept = Item(), left = Item();
            var model = VersionModel(out var version, kept, left);
            var script = new Mock<IRSProxyItem>();
            script.As<ServerComponentsTests.IScriptItem>().Setup(x => x.Code).Returns(new ServerComponentsTests.ScriptCode { Value = "keep" });
            model.Setup(x => x.GetItem(new Guid("46981567-3d4f-4767-a356-bc3818607c75"))).Returns(script.Object);
            var python = new Mock<IPythonHost>();
            python.Setup(x => x.ExecuteExpression("keep", It.IsAny<VersionCreator>())).Returns(new List<IRSProxyItem> { kept });

            var zip = CreateVersion(model, python.Object);

            Assert.Contains(kept.ID.ToString(), zip.Value);
            Assert.DoesNotContain(left.ID.ToString(), zip.Value);
        }

        static IRSProxyItem Item() => Mock.Of<IRSProxyItem>(x => x.ID == Guid.NewGuid() && x.EntityTypeID == Guid.NewGuid() && x.MetaEntity == new RSMetaEntity());

        // A data model holding one version without a file and the given items.
        static Mock<IDataModel> VersionModel(out IVersionItem version, params IRSProxyItem[] items)
        {
            var item = new Mock<IRSProxyItem>();
            item.As<IVersionItem>().SetupAllProperties();
            item.As<IVersionItem>().Setup(x => x.Name).Returns("v1");
            version = item.As<IVersionItem>().Object;
            var model = new Mock<IDataModel>();
            model.Setup(x => x.GetItems(new Guid("d98b2420-a6b2-466f-9eeb-49468518b092"), true)).Returns(new List<IRSProxyItem> { item.Object });
            model.Setup(x => x.GetAllItems()).Returns(items.ToList());
            return model;
        }

        // Starts the creator as the server does, its version folder pointed at a new temp folder;
        // waits for it to save the version and gives back the zip it wrote and the zip's xml.
        static KeyValuePair<string, string> CreateVersion(Mock<IDataModel> model, IPythonHost python)
        {
            var saved = new ManualResetEventSlim();
            model.Setup(x => x.Save(It.IsAny<IRSProxyItem>())).Callback(saved.Set);
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            system.Container.RegisterInstance(python);
            system.InitializeComponents(new List<IComponent> { new TestServerClient(model.Object) });
            var folder = Path.Combine(Path.GetTempPath(), "versions-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            var creator = new VersionCreator();
            var settings = creator.GetDefaultComponentSettings();
            settings.Single(x => x.SettingName == "VersionURL").Value = folder;

            creator.InitializeComponent(system, settings, 1);

            Assert.True(saved.Wait(30000));
            var zip = Assert.Single(Directory.GetFiles(folder));
            using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
            using (var reader = new StreamReader(Assert.Single(archive.Entries).Open()))
                return new KeyValuePair<string, string>(zip, reader.ReadToEnd());
        }

        [Fact]
        public void SyncClientHandsAChangeOfItsDataStoreOnToTheHubsClients()
        {
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            var sync = new Component.RSServerSyncClient();
            var settings = sync.GetDefaultComponentSettings();
            settings.Single(x => x.SettingName == "PortNumber").Value = FreePort().ToString();
            sync.InitializeComponent(system, settings, 1);
            // as the server client's load of the model leaves it
            sync.RecieveChanges = true;
            var client = Guid.NewGuid();
            Assert.True(sync.ClientCheckIn(client, DateTime.Now, 1, new List<Guid>()).IsNewClient);
            var received = new List<ChangeBase>();
            sync.ChangeRecievedEvent += (sender, e) => received.Add(e.Change);

            // A data manager's change, as the data repository hands it to the data store.
            var change = new ChangeBase { Id = Guid.NewGuid(), SourceClientID = Guid.NewGuid(), EntityInstanceID = Guid.NewGuid(), FieldID = Guid.NewGuid(), Value = "7" };
            ((IDataStore)sync).AddNewChangeDataItem(change);

            List<ChangeBase> notSeen = null;
            for (var i = 0; i < 100 && (notSeen == null || notSeen.Count == 0); i++, Thread.Sleep(100))
                notSeen = sync.ClientCheckIn(client, DateTime.Now, 1, new List<Guid>()).NotSeenChanges;
            Assert.Equal(change.Id, Assert.Single(notSeen).Id);
            Assert.Same(change, Assert.Single(received));
            sync.Disconnect();
        }

        static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        class TestServerClient : IComponent, IServerClient
        {
            readonly object model;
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
