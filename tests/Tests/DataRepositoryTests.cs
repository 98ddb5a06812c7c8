/*
 * Drives Datarepository's initialisation and entity loading against Moq mocks. One component
 * serves as data manager, returning entity and field definitions and later data rows; another
 * serves as data store, whose SetCurrentDefinitions call receives the meta entities built. The
 * first fact checks those meta entities: fields become columns of their entity type, unpublished
 * definitions are left out, and the part type gains a reference column for another component type.
 * The second keeps the definitions in a thread-safe dictionary that the store hands back, wires a
 * system manager mock with a log and empty configuration, and then loads all items of one type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Classes.System;
using Library.Data.Definition;
using Moq;
using Xunit;

namespace Tests
{
    public class DataRepositoryTests
    {
        [Fact]
        public void InitialisationHandsTheStoreTheDefinitionsOfTheDataManagersWithAPartLinkPerComponentType()
        {
            var machine = Guid.NewGuid();
            var name = Guid.NewGuid();
            // A single mock object implements both IComponent and IDataManager, so it can sit in
            // the component list and still answer GetDefinitions.
            var manager = new Mock<IComponent>();
            manager.As<IDataManager>().Setup(x => x.GetDefinitions()).Returns(new List<BaseDefinition>
            {
                new EntityDefinition { Id = RSEntityTypes.RSPart, BaseTypeId = RSEntityTypes.RSPart, Caption = "Part", Published = true },
                new EntityDefinition { Id = machine, BaseTypeId = machine, Caption = "Machine", Published = true },
                new FieldDefinition { Id = name, EntityTypeId = machine, Caption = "Name", Published = true },
                new EntityDefinition { Id = Guid.NewGuid(), Caption = "Draft" },
            });
            // The store callback fills this with whatever the repository hands over; if
            // SetCurrentDefinitions is never called it stays null and the asserts below throw.
            List<RSMetaEntity> definitions = null;
            var store = new Mock<IComponent>();
            store.As<IDataStore>().Setup(x => x.SetCurrentDefinitions(It.IsAny<List<RSMetaEntity>>())).Callback<List<RSMetaEntity>>(d => definitions = d);

            new Datarepository().InitializeDataRepository(Mock.Of<ISystemManager>(), new List<IComponent> { manager.Object, store.Object }, 1);

            // The Name field definition becomes a column of the machine meta entity, keyed by its
            // own id.
            Assert.Equal("Name", definitions.Single(x => x.ID == machine).Columns[name].Caption);
            // The Draft definition leaves Published unset, so it must not appear.
            Assert.DoesNotContain(definitions, x => x.Caption == "Draft");
            // The link column's id is the machine type's id with its first eight hex digits
            // replaced by 70401be1. It is expected on the part type, captioned with the type's
            // caption plus an s and marked as a reference.
            var link = definitions.Single(x => x.ID == RSEntityTypes.RSPart).Columns[new Guid("70401be1" + machine.ToString().Substring(8))];
            Assert.Equal("Machines", link.Caption);
            Assert.True(link.IsReference);
        }

        [Fact]
        public void LoadingAnEntityTypeGivesTheReferencesOfAnItemWhoseNameIsEmpty()
        {
            Guid machine = Guid.NewGuid(), name = Guid.NewGuid(), line = Guid.NewGuid(), tools = Guid.NewGuid(), saw = Guid.NewGuid(), line1 = Guid.NewGuid(), drill = Guid.NewGuid();
            var manager = new Mock<IComponent>();
            manager.As<IDataManager>().Setup(x => x.GetDefinitions()).Returns(new List<BaseDefinition>
            {
                new EntityDefinition { Id = machine, Caption = "Machine", Published = true },
                new FieldDefinition { Id = name, EntityTypeId = machine, Caption = "Name", Published = true },
                new FieldDefinition { Id = line, EntityTypeId = machine, DataTypeId = Guid.NewGuid(), Caption = "Line", IsReference = true, Published = true },
                new FieldDefinition { Id = tools, EntityTypeId = machine, DataTypeId = Guid.NewGuid(), Caption = "Tools", IsReference = true, ManyReference = true, Published = true },
            });
            // The rows are one entity for the saw and one FieldData per field; the name field's
            // value is null.
            manager.As<IDataManager>().Setup(x => x.GetAllDataItemsOfEntityType(It.IsAny<List<Guid>>(), It.IsAny<List<Guid>>(), It.IsAny<List<Guid>>(), It.IsAny<List<Guid>>())).Returns(new List<BaseData>
            {
                new EntityData { Id = saw, EntityTypeId = machine },
                new FieldData { EntityId = saw, EntityTypeId = machine, FieldDefinitionId = name, DataValue = null },
                new FieldData { EntityId = saw, EntityTypeId = machine, FieldDefinitionId = line, DataValue = new List<Guid> { line1 } },
                new FieldData { EntityId = saw, EntityTypeId = machine, FieldDefinitionId = tools, DataValue = new List<Guid> { drill } },
            });
            // A real dictionary, so that definitions delivered through SetCurrentDefinitions can
            // be read back through the store's Definitions.
            var definitions = new Library.DataRepositoryShared.Syncronization.ThreadsafeGenericGuidDictionary<RSMetaEntity>();
            var store = new Mock<IComponent>();
            store.As<IDataStore>().Setup(x => x.Definitions).Returns(definitions);
            store.As<IDataStore>().Setup(x => x.SetCurrentDefinitions(It.IsAny<List<RSMetaEntity>>())).Callback<List<RSMetaEntity>>(d => d.ForEach(e => definitions.AddItem(e.ID, e)));
            var users = new Mock<IComponent>();
            users.As<IUserManager>().Setup(x => x.GetUsers()).Returns(new List<User>());
            var system = new Mock<ISystemManager>();
            system.Setup(x => x.Log).Returns(new ALNEVIO.RSProduction.Framework.Infrastructure.Log());
            // The configuration has empty data-manager, plugin-manager and component-setting
            // lists.
            system.Setup(x => x.GetSystemConfiguration()).Returns(new SystemConfiguration { DataManagers = new List<Guid>(), PluginManagers = new List<Guid>(), ComponentSettings = new List<ComponentSetting>() });
            system.Setup(x => x.GetAvailableComponents()).Returns(new List<IComponent>());
            // DefaultDataManager returns the same mocked manager that serves the rows.
            system.Setup(x => x.DefaultDataManager).Returns(manager.As<IDataManager>().Object);
            var repository = new Datarepository();
            repository.InitializeDataRepository(system.Object, new List<IComponent> { manager.Object, store.Object, users.Object }, 1);

            var item = Assert.Single(repository.LoadEntityType(machine));

            // An empty name stays null, and the single and the many reference both come back as
            // the given Guid lists.
            Assert.Null(item.FieldData[name].DataValue);
            Assert.Equal(new List<Guid> { line1 }, item.FieldData[line].DataValue);
            Assert.Equal(new List<Guid> { drill }, item.FieldData[tools].DataValue);
        }
    }
}
