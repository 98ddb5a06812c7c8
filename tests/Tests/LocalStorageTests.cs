/*
 * Round-trips a pending change that carries a new entity through the JSON, ProtoBuf and XML local
 * storages, and reads an exported model zip through the read-only model storage. NewEntityChange
 * builds the change with a text field and a list-of-Guid field. AssertSameEntity compares what a
 * second storage instance loads against it, so a pass means the data survived on disk rather than
 * in memory. Every test writes under its own temp folder, which Dispose removes. The XML storage
 * runs in a separate application domain whose program folder is that temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.Data.Storage.Local;
using Library.DataProxy.Helpers;
using Library.SLLocalStorage;
using Unity;
using Xunit;

namespace Tests
{
    public class LocalStorageTests : IDisposable
    {
        /// <summary>
        /// Fixed ids used as the field definition ids of the name field and the parts field, and as
        /// the one part listed in the parts field.
        /// </summary>
        static readonly Guid NameField = new Guid("0b6f1c9e-2d43-4a1b-9c55-3e1f7a2d8c01");
        static readonly Guid PartsField = new Guid("5d2a8e47-91c3-4f6b-a0d8-7c4e2b9f1a02");
        static readonly Guid Part = new Guid("e3c71b05-6a9d-48f2-b1e4-0f8d5c3a7b03");

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own folder and
        /// cannot see another test's files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "LocalStorageTests-" + Guid.NewGuid());

        public void Dispose()
        {
            // Guarded because tests that never write leave the folder absent; the recursive delete
            // removes whatever the storage wrote.
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Returns a list of one change whose NewEntity holds a string field and a List&lt;Guid&gt;
        /// field, so a round trip covers both a plain value and a collection value; the change's
        /// Value repeats the name text.
        /// </summary>
        static List<ChangeBase> NewEntityChange()
        {
            var entity = new RSEntity { Id = Guid.NewGuid(), BaseTypeId = Guid.NewGuid(), EntityTypeId = Guid.NewGuid() };
            entity.FieldData.Add(NameField, new RSField { FieldDefinitionId = NameField, DataValue = "Press 4" });
            entity.FieldData.Add(PartsField, new RSField { FieldDefinitionId = PartsField, DataValue = new List<Guid> { Part } });
            return new List<ChangeBase> { new ChangeBase { Id = Guid.NewGuid(), EntityInstanceID = entity.Id, EntityTypeID = entity.EntityTypeId, NewEntity = entity, Value = "Press 4" } };
        }

        /// <summary>
        /// Expects exactly one loaded change and compares its id, its Value, the entity id and type
        /// id, and both field values; BaseTypeId is not compared.
        /// </summary>
        static void AssertSameEntity(List<ChangeBase> saved, List<ChangeBase> loaded)
        {
            Assert.Single(loaded);
            Assert.Equal(saved[0].Id, loaded[0].Id);
            Assert.Equal("Press 4", loaded[0].Value);
            var entity = loaded[0].NewEntity;
            Assert.Equal(saved[0].NewEntity.Id, entity.Id);
            Assert.Equal(saved[0].NewEntity.EntityTypeId, entity.EntityTypeId);
            Assert.Equal("Press 4", entity.FieldData[NameField].DataValue);
            Assert.Equal(new List<Guid> { Part }, entity.FieldData[PartsField].DataValue);
        }

        [Fact]
        public void JsonStorageKeepsChangeWithNewEntityAcrossInstances()
        {
            var changes = NewEntityChange();
            // The writing instance is discarded and a new one on the same folder reads, so the
            // result must come from the files, not from state held by the writer.
            new JSONLocalStorage(new Log(), _dir, false).SaveNotSentChanges(changes);

            AssertSameEntity(changes, new JSONLocalStorage(new Log(), _dir, false).LoadNotSaveChanges());
        }

        [Fact]
        public void JsonStorageSavingOnlySavedChangesWritesNothing()
        {
            // Built with the constructor's default for the third argument; a reader built with
            // false then finds nothing to load.
            new JSONLocalStorage(new Log(), _dir).SaveNotSentChanges(NewEntityChange());

            Assert.Empty(new JSONLocalStorage(new Log(), _dir, false).LoadNotSaveChanges());
        }

        [Fact]
        public void ProtoBufStorageKeepsChangeWithNewEntityAcrossInstances()
        {
            // ProtoBufLocalStorage takes the container; NoDispatcher runs every action inline and
            // NoSerializer passes strings through, so the test needs no UI thread and no real
            // serializer.
            var container = new UnityContainer();
            container.RegisterInstance<IDispatcherHelper>(new NoDispatcher());
            container.RegisterInstance<ISerializeHelper>(new NoSerializer());
            var changes = NewEntityChange();
            new ProtoBufLocalStorage(new Log(), container, _dir, "Office", 7).SaveNotSentChanges(changes);

            // The file name combines the number 7 and the name Office given to the constructor, so
            // storages built with other values write separate files.
            Assert.True(File.Exists(Path.Combine(_dir, "Current-Changes-7-Office.protobuf")));
            AssertSameEntity(changes, new ProtoBufLocalStorage(new Log(), container, _dir, "Office", 7).LoadNotSaveChanges());
        }

        [Fact]
        public void ProtoBufStorageForgetsChangesOnceAllAreSent()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IDispatcherHelper>(new NoDispatcher());
            container.RegisterInstance<ISerializeHelper>(new NoSerializer());
            var storage = new ProtoBufLocalStorage(new Log(), container, _dir, "Office", 7);
            storage.SaveNotSentChanges(NewEntityChange());

            // Saving an empty list after a non-empty one must clear the stored changes, since a
            // fresh instance then loads nothing.
            storage.SaveNotSentChanges(new List<ChangeBase>());

            Assert.Empty(new ProtoBufLocalStorage(new Log(), container, _dir, "Office", 7).LoadNotSaveChanges());
        }

        [Fact]
        public void XmlStorageKeepsChangeWithNewEntityInProgramFolder()
        {
            // The XML storage writes beside the program, so it runs in a domain whose program folder is the temp dir.
            Directory.CreateDirectory(_dir);
            // The new domain loads assemblies from its ApplicationBase, so every dll beside the
            // test is copied there first.
            foreach (var dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(_dir, Path.GetFileName(dll)));
            var domain = AppDomain.CreateDomain("XmlStorage", null, new AppDomainSetup { ApplicationBase = _dir });
            try
            {
                // XmlStorageRunner derives from MarshalByRefObject, so this returns a proxy and
                // SaveAndLoad runs inside the new domain; only its string result crosses back.
                var runner = (XmlStorageRunner)domain.CreateInstanceAndUnwrap(typeof(XmlStorageRunner).Assembly.FullName, typeof(XmlStorageRunner).FullName);
                Assert.Equal("Press 4|Press 4|" + Part, runner.SaveAndLoad());
            }
            finally
            {
                // Unloaded in finally so the domain is gone even when an assertion fails; the
                // check after it looks for the XML file the runner wrote into the temp folder.
                AppDomain.Unload(domain);
            }
            Assert.Contains(Directory.GetFiles(_dir), f => f.EndsWith("CurrentChanges.xml"));
        }

        [Fact]
        public void ReadonlyModelStorageReadsExportedZip()
        {
            var userName = new Guid("5f11ee8e-d89e-4f11-a774-8a1347e05f87");
            var password = new Guid("9f919bd5-c54d-409d-84fb-bce1b290d723");
            var user = new RSEntity { Id = Guid.NewGuid(), EntityTypeId = Guid.NewGuid() };
            user.FieldData.Add(userName, new RSField { FieldDefinitionId = userName, DataValue = "anna" });
            user.FieldData.Add(password, new RSField { FieldDefinitionId = password, DataValue = "secret" });
            var definition = new RSMetaEntity { ID = Guid.NewGuid(), Caption = "Machine", CreateDate = new DateTime(2020, 5, 1, 8, 30, 0) };
            definition.Columns.Add(NameField, new RSMetaField { ID = NameField, Caption = "Name", Required = true, Order = 3 });
            var machine = NewEntityChange()[0].NewEntity;

            // Laid out as the client's model export writes it: one entry per part, each a root with FormatVersion 2.
            var serializer = new Library.DataRepositoryShared.Xml.XmlSerializer();
            Directory.CreateDirectory(_dir);
            var zipPath = Path.Combine(_dir, "model.zip");
            using (var zip = System.IO.Compression.ZipFile.Open(zipPath, System.IO.Compression.ZipArchiveMode.Create))
            {
                Action<string, string, Library.DataRepositoryShared.Xml.IXmlSerializable> add = (entry, root, item) =>
                {
                    using (var w = new StreamWriter(zip.CreateEntry(entry).Open()))
                        w.Write(string.Format("<{0} FormatVersion=\"2\">{1}</{0}>", root, serializer.ToXml(new[] { item }, 2)));
                };
                add("users", "RSEntities", user);
                add("definitions", "RSMetaEntities", definition);
                add(machine.EntityTypeId.ToString(), "RSEntities", machine);
            }

            // The second constructor argument is null; everything the test reads comes from the
            // zip path.
            var storage = new LocalReadonlyModelStorage(new Log(), null, zipPath);
            var loaded = storage.LoadDefinitions().Single();

            Assert.Equal("Machine", loaded.Caption);
            // CreateDate, Required and Order are checked so the definition's date and column
            // settings survive the XML round trip, not just its caption.
            Assert.Equal(definition.CreateDate, loaded.CreateDate);
            Assert.True(loaded.Columns[NameField].Required);
            Assert.Equal(3, loaded.Columns[NameField].Order);
            Assert.Equal("Press 4", storage.LoadEntities().Single().FieldData[NameField].DataValue);
            // Authenticate returns the matching user's Id when both the user-name and password
            // field values match, and Guid.Empty when the password differs.
            Assert.Equal(user.Id, storage.Authenticate("anna", "secret"));
            Assert.Equal(Guid.Empty, storage.Authenticate("anna", "wrong"));
        }

        /// <summary>
        /// Runs inside the separate domain. It saves and reloads with two XMLLocalStorage instances
        /// and returns the change's Value, the name field and the single part joined by '|', e.g.
        /// Press 4|Press 4|&lt;part id&gt;.
        /// </summary>
        public class XmlStorageRunner : MarshalByRefObject
        {
            public string SaveAndLoad()
            {
                var changes = NewEntityChange();
                new XMLLocalStorage().SaveNotSentChanges(changes);
                var loaded = new XMLLocalStorage().LoadNotSaveChanges().Single();
                Assert.Equal(changes[0].NewEntity.Id, loaded.NewEntity.Id);
                return string.Join("|", loaded.Value, loaded.NewEntity.FieldData[NameField].DataValue, ((List<Guid>)loaded.NewEntity.FieldData[PartsField].DataValue).Single());
            }
        }

        /// <summary>
        /// Dispatcher that runs each action at once on the calling thread and reports being on the
        /// GUI thread; priorities, timeouts, lock strings and the timed-out callback are ignored.
        /// </summary>
        internal class NoDispatcher : IDispatcherHelper
        {
            public void Invoke(Action action) => action();
            public void Invoke(Action action, System.Windows.Threading.DispatcherPriority priority) => action();
            public void InvokeSynchronized(Action action, int timeout = 60000) => action();
            public void InvokeSynchronized(Action action, System.Windows.Threading.DispatcherPriority priority, int timeout = 60000) => action();
            public bool RunningInGuiThread() => true;
            public void InvokeLocked(Action action, string lockString, int timeout = 0, Action timedOut = null) => action();
        }

        /// <summary>
        /// Serializer that returns stored strings unchanged and writes values with ToString;
        /// DeserializeNonRSPObject always returns default(T).
        /// </summary>
        class NoSerializer : ISerializeHelper
        {
            public object DeserializeObject(Guid rsType, string value) => value;
            public string SerializeObject(object value) => value?.ToString();
            public string SerializeNonRSPObject(object obj) => obj?.ToString();
            public T DeserializeNonRSPObject<T>(string serialized) => default(T);
        }
    }
}
