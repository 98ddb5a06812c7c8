using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Component.IOInterface.Devices.FileRowCounter;
using DataRepositoryShared;
using Module.IOInterface.Code;
using Moq;
using Xunit;

namespace Tests
{
    public class IOInterfaceTests
    {
        public class IOInterfaceRecord : RSProxyItem
        {
            public long IdNumber { get; set; }
            public RSReferenceCollectionBase Inputs { get; } = new RSReferenceCollectionBase();
        }

        public class InputRecord : RSProxyItem
        {
            public long IdNumber { get; set; }
            public int UpEventsCounter { get; set; }
            public bool Inverted { get; set; }
            public IRSProxyItem IOInterface { get; set; }
            public IRSProxyItem IOInterfaceInputAction { get; set; }
        }

        public class InterfaceSetting : RSProxyItem
        {
            public IRSProxyItem IOInterfaceSettingType { get; set; }
            public string Value { get; set; }
            public long IOInterfaceID { get; set; }
        }

        // A row counter file configured for interface 7, whose only input (number 0) has counted
        // two rows so far, in the data model that Environment.Current hands out.
        private static (string file, InputRecord input) ConfigureRowCounter()
        {
            var system = TestEnvironment.System;
            var file = Path.Combine(Path.GetTempPath(), "rows-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, new[] { "a", "b" });
            var ioInterface = new IOInterfaceRecord { IdNumber = 7 };
            var input = new InputRecord { IdNumber = 0, UpEventsCounter = 2, IOInterface = ioInterface, IOInterfaceInputAction = new RSProxyItem() };
            ioInterface.Inputs.Add(input);
            TestEnvironment.Model.Setup(x => x.GetItems(RSEntityTypes.RSIOInterface, true)).Returns(new List<IRSProxyItem> { ioInterface });
            TestEnvironment.Model.Setup(x => x.GetItems(RSEntityTypes.RSIOInterfaceInput, true)).Returns(new List<IRSProxyItem> { input });
            IOInterfaceClientRunner.IOInterfaceSettings = new List<IRSProxyItem>
            {
                new InterfaceSetting { IOInterfaceSettingType = new RSProxyItem { ID = RSEntityTypes.RSIOInterfaceSetting_Type_FILE }, Value = file, IOInterfaceID = 7 }
            };
            return (file, input);
        }

        [Fact]
        public void FileRowCounterRaisesOneTriggerPerAppendedRow()
        {
            var (file, input) = ConfigureRowCounter();
            var unit = new FileRowCounter().testConnection(new string[0]);
            Assert.NotNull(unit);
            var triggers = new List<IOInterfaceInputTriggerEventArgs>();
            unit.InputTrigger += (s, e) => triggers.Add(e);

            File.AppendAllLines(file, new[] { "c", "d", "e" });
            Assert.True(unit.doConnection());

            Assert.Equal(3, triggers.Count);
            Assert.All(triggers, t => Assert.Equal(7, t.IOInterfaceID));
            Assert.Equal(5, input.UpEventsCounter);
            Assert.True(unit.doConnection());
            Assert.Equal(3, triggers.Count);
        }

        [Fact]
        public void RunnerTurnsRowCounterTriggersIntoUpFlankEvents()
        {
            var (file, input) = ConfigureRowCounter();
            var raised = new List<ISystemEvent>();
            var dispatcher = new Mock<IEventDispatcher>();
            dispatcher.Setup(x => x.RaiseEvent(It.IsAny<ISystemEvent>())).Callback<ISystemEvent>(raised.Add);
            var runner = new IOInterfaceClientRunner(ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current, TestEnvironment.Model.Object, new Log(), dispatcher.Object, new Mock<IDispatcherHelper>().Object);
            var unit = new FileRowCounter().testConnection(new string[0]);
            // The runner hands each trigger of a unit to its input trigger handler.
            unit.InputTrigger += (IOInterfaceInputTriggerEvent)Delegate.CreateDelegate(typeof(IOInterfaceInputTriggerEvent), runner,
                typeof(IOInterfaceClientRunner).GetMethod("ExecuteIOInterfaceInputTrigger", BindingFlags.Instance | BindingFlags.NonPublic));

            File.AppendAllLines(file, new[] { "c", "d" });
            unit.doConnection();

            Assert.Equal(2, raised.Count);
            Assert.All(raised, e => Assert.Same(input, Assert.IsType<IOInterfaceInputUpFlankChangeEvent>(e).IOInterfaceInput));
        }
    }
}
