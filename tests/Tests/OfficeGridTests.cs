/*
 * Tests drive EntityModelViewModel against a mocked data model. The data model returns a fixed
 * list of entity definitions, each tied to parts through its Parts list. Setting CurrentPart makes
 * the view model build an EntityModelGraph: one box for each definition that holds that part, and
 * one link for each reference field between them. The view model is built from a Unity container
 * holding a mocked dispatcher helper and a mocked log. The first test also sets ModelFilter and
 * checks which boxes are highlighted. The second checks that a later part replaces the boxes of an
 * earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel;
using DataRepositoryShared;
using Moq;
using Xunit;

namespace Tests
{
    public class OfficeGridTests
    {
        /// <summary>
        /// An entity definition as the tests give it: Parts holds the parts it belongs to, and
        /// FieldDefinitions holds its fields in the order they are added.
        /// </summary>
        public class EntityDefinition : RSProxyItem
        {
            public string Name { get; set; }
            public List<object> Parts { get; set; } = new List<object>();
            public List<FieldDefinition> FieldDefinitions { get; set; } = new List<FieldDefinition>();
        }

        /// <summary>
        /// A reference field sets IsReference, with DataType as the entity it points to, EntityType
        /// as the entity holding it, and DestinationCaption as the member name shown on the target
        /// side.
        /// </summary>
        public class FieldDefinition : RSProxyItem
        {
            public string Name { get; set; }
            public bool IsReference { get; set; }
            public object DataType { get; set; }
            public object EntityType { get; set; }
            public string DestinationCaption { get; set; }
        }

        [Fact]
        public void EntityModel_DrawsThePartsEntitiesWithTheirFieldsAndReferences()
        {
            // Customer and Order share this part, while Machine has no part at all, so only the
            // first two may be drawn.
            var part = new RSProxyItem { ID = Guid.NewGuid() };
            var customer = new EntityDefinition { ID = Guid.NewGuid(), Name = "Customer", Parts = { part } };
            var order = new EntityDefinition { ID = Guid.NewGuid(), Name = "Order", Parts = { part } };
            var other = new EntityDefinition { ID = Guid.NewGuid(), Name = "Machine" };
            customer.FieldDefinitions.Add(new FieldDefinition { Name = "Name" });
            order.FieldDefinitions.Add(new FieldDefinition { Name = "Number" });
            // Order's reference to Customer should yield one link and an extra "Orders" member on
            // the Customer box.
            order.FieldDefinitions.Add(new FieldDefinition { Name = "Customer", IsReference = true, DataType = customer, EntityType = order, DestinationCaption = "Orders" });

            var model = new Mock<IDataModel>();
            // The definitions come back as Customer, Order, Machine, and the expected boxes keep
            // that order.
            model.Setup(m => m.GetItems(RSEntityTypes.RSEntityDefinition, true)).Returns(new List<IRSProxyItem> { customer, order, other });
            // Each CreateNew call for a field definition hands back a fresh, empty
            // FieldDefinition.
            model.Setup(m => m.CreateNew(RSEntityTypes.RSFieldDefinition)).Returns(() => new FieldDefinition());
            var container = new UnityContainer();
            container.RegisterInstance(new Mock<IDispatcherHelper>().Object);
            container.RegisterInstance(new Mock<ILog>().Object);

            var vm = new EntityModelViewModel(container, model.Object);
            // Assigning the part is the only trigger; no separate refresh is called before the
            // graph is read.
            vm.CurrentPart = part;

            var boxes = ((EntityModelGraph)vm.GraphSource).Items.ToList();
            Assert.Equal(new[] { "Customer", "Order" }, boxes.Select(b => b.Name));
            var link = Assert.Single(((EntityModelGraph)vm.GraphSource).Links);
            // The link runs from the box holding the reference (Order, boxes[1]) to the box it
            // references (Customer, boxes[0]).
            Assert.Same(boxes[1], link.Source);
            Assert.Same(boxes[0], link.Target);
            // the reference also shows on the entity it points to, under its destination caption
            Assert.Equal(new[] { "Name", "Orders" }, boxes[0].Members.Select(m => m.Name));
            // Order lists its own fields in the order they were added, and the reference appears
            // under its field name.
            Assert.Equal(new[] { "Number", "Customer" }, boxes[1].Members.Select(m => m.Name));

            // The upper-case filter "ORD" is expected to highlight "Order" but not "Customer", so
            // matching is expected to ignore case.
            vm.ModelFilter = "ORD";
            Assert.Equal(new[] { false, true }, boxes.Select(b => b.Highlight));
        }

        [Fact]
        public void EntityModel_ChoosingAnotherPartDrawsOnlyThatPartsEntities()
        {
            var first = new RSProxyItem { ID = Guid.NewGuid() };
            var second = new RSProxyItem { ID = Guid.NewGuid() };
            var model = new Mock<IDataModel>();
            model.Setup(m => m.GetItems(RSEntityTypes.RSEntityDefinition, true)).Returns(new List<IRSProxyItem>
            {
                new EntityDefinition { ID = Guid.NewGuid(), Name = "Customer", Parts = { first } },
                new EntityDefinition { ID = Guid.NewGuid(), Name = "Machine", Parts = { second } }
            });
            var container = new UnityContainer();
            container.RegisterInstance(new Mock<IDispatcherHelper>().Object);
            container.RegisterInstance(new Mock<ILog>().Object);
            var vm = new EntityModelViewModel(container, model.Object);

            vm.CurrentPart = first;
            // The second assignment must discard the Customer box drawn for the first part.
            vm.CurrentPart = second;

            Assert.Equal(new[] { "Machine" }, ((EntityModelGraph)vm.GraphSource).Items.Select(b => b.Name));
        }
    }
}
