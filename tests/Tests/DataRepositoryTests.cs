using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.Data;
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
            var manager = new Mock<IComponent>();
            manager.As<IDataManager>().Setup(x => x.GetDefinitions()).Returns(new List<BaseDefinition>
            {
                new EntityDefinition { Id = RSEntityTypes.RSPart, BaseTypeId = RSEntityTypes.RSPart, Caption = "Part", Published = true },
                new EntityDefinition { Id = machine, BaseTypeId = machine, Caption = "Machine", Published = true },
                new FieldDefinition { Id = name, EntityTypeId = machine, Caption = "Name", Published = true },
                new EntityDefinition { Id = Guid.NewGuid(), Caption = "Draft" },
            });
            List<RSMetaEntity> definitions = null;
            var store = new Mock<IComponent>();
            store.As<IDataStore>().Setup(x => x.SetCurrentDefinitions(It.IsAny<List<RSMetaEntity>>())).Callback<List<RSMetaEntity>>(d => definitions = d);

            new Datarepository().InitializeDataRepository(Mock.Of<ISystemManager>(), new List<IComponent> { manager.Object, store.Object }, 1);

            Assert.Equal("Name", definitions.Single(x => x.ID == machine).Columns[name].Caption);
            Assert.DoesNotContain(definitions, x => x.Caption == "Draft");
            var link = definitions.Single(x => x.ID == RSEntityTypes.RSPart).Columns[new Guid("70401be1" + machine.ToString().Substring(8))];
            Assert.Equal("Machines", link.Caption);
            Assert.True(link.IsReference);
        }
    }
}
