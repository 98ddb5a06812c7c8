using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Actions;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using DataRepositoryShared.Syncronization;
using Xunit;

namespace Tests
{
    public class FrameworkCoreTests
    {
        [Fact]
        public void PythonOutputGoesToTheLogAndBlankWritesAreDropped()
        {
            var log = new Log();
            var print = new PythonInfoLogger { Logger = log };
            var error = new PythonErrorLogger { Logger = log };

            print.write("line 1");
            print.write("\n");
            error.write("Traceback");

            var items = log.Items;
            Assert.Equal(2, items.Count);
            Assert.Equal(LogItemType.Information, items[0].Type);
            Assert.Equal("Python::print", items[0].Section);
            Assert.Equal("line 1", items[0].Message);
            Assert.Equal(LogItemType.Error, items.Last().Type);
            Assert.Equal("Python::error", items.Last().Section);
        }

        public class Machine : RSProxyItem
        {
            public IRSProxyItem Line { get; set; }
            public RSReferenceCollectionBase WorkOrders { get; set; }
        }

        [Fact]
        public void ReferenceInfoResolvesTheItemOnceAndTheCollectionByCaption()
        {
            var line = new RSProxyItem();
            var machine = new Machine { Line = line, WorkOrders = new RSReferenceCollectionBase() };
            var info = new RSReferenceInfo { Parent = machine, PropertyName = "Line", MetaField = new RSMetaField { Caption = "Work Orders" } };

            Assert.Same(line, info.Item);
            machine.Line = null;
            Assert.Same(line, info.Item);
            Assert.Same(machine.WorkOrders, info.Items);
        }

        [Fact]
        public void ReferenceCollectionTakesAnItemOnceAndItsOwnerAnnouncesTheChange()
        {
            var machine = new Machine { WorkOrders = new RSReferenceCollectionBase { PropertyName = "WorkOrders" } };
            machine.RegisterChangeHandler(machine.WorkOrders);
            var announced = new List<string>();
            machine.PropertyChanged += (s, e) => announced.Add(e.PropertyName);
            var internalEvents = new List<CollectionChangedEventArgs>();
            machine.WorkOrders.InternalCollectionChangedEvent += (s, e) => internalEvents.Add(e);

            var order = new RSProxyItem();
            machine.WorkOrders.InternalAdd(order);
            machine.WorkOrders.InternalAdd(order);
            machine.WorkOrders.InternalRemove(order);

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, internalEvents.Select(e => e.Action).ToArray());
            Assert.All(internalEvents, e => Assert.Same(order, e.Item));
            Assert.Equal(new[] { "WorkOrders", "WorkOrders" }, announced);
            Assert.Empty(machine.WorkOrders);
        }

        public class Competence
        {
            public int Minstakompetens { get; set; }
        }

        public class Level : RSProxyItem
        {
            public int Nivå { get; set; }
            public Competence Kompetensobjekt { get; set; }
            public List<object> Resurskompetenser { get; set; }
        }

        public class Position : RSProxyItem
        {
            public int Minstaflexibilitet { get; set; }
            public RSReferenceCollectionBase Kompetensobjektsnivåer { get; set; } = new RSReferenceCollectionBase();
        }

        private static Level NewLevel(int level, int minimum, int resources)
        {
            return new Level { Nivå = level, Kompetensobjekt = new Competence { Minstakompetens = minimum }, Resurskompetenser = Enumerable.Range(0, resources).Cast<object>().ToList() };
        }

        [Fact]
        public void EducationIsNeededWhenTooFewResourcesHoldTheMinimumLevel()
        {
            var levels = new RSMetaField { ID = Guid.NewGuid(), Caption = "Kompetensobjektsnivåer", IsReference = true, ManyReference = true };
            var definition = new RSMetaEntity { ID = Guid.NewGuid(), Caption = "Befattning" };
            definition.Columns.Add(levels.ID, levels);
            var position = new Position { MetaEntity = definition, EntityTypeID = definition.ID };
            position.Kompetensobjektsnivåer.Add(NewLevel(2, 2, 2));
            position.Kompetensobjektsnivåer.Add(NewLevel(2, 2, 1));
            position.Kompetensobjektsnivåer.Add(NewLevel(3, 2, 5));

            position.Minstaflexibilitet = 3;
            Assert.Equal("Nej", new EducationNeededPropertyAction().Invoke(position));
            position.Minstaflexibilitet = 4;
            Assert.Equal("Ja", new EducationNeededPropertyAction().Invoke(position));
        }
    }
}
