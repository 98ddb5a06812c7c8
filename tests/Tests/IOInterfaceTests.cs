/*
 * Tests for IO interface units and the client runner that receives their triggers. Most tests
 * share state through TestEnvironment: a mocked data model and an environment, whose GetItems
 * calls are set up to return hand-built records. The file row counter tests call
 * ConfigureRowCounter before testConnection, so the unit finds a FILE setting for interface 7 in
 * the static IOInterfaceClientRunner.IOInterfaceSettings list. The runner's private
 * ExecuteIOInterfaceInputTrigger handler is bound by reflection and fed triggers, either from a
 * unit or called directly. The other tests check an RSIoT status message, cycle times recorded
 * from cycle signals, late polled reads and unchanged multi-bit values on OPC UA and plain input
 * items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using ALNEVIO.RSProduction.Integration.IOInterface;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Component.IOInterface.Devices.FileRowCounter;
using DataRepositoryShared;
using Library.MQTT;
using Module.IOInterface.Code;
using Moq;
using Xunit;

namespace Tests
{
    public class IOInterfaceTests
    {
        /// <summary>
        /// An IO interface item with only what the unit and runner read here: its number and the
        /// collection its inputs are added to.
        /// </summary>
        public class IOInterfaceRecord : RSProxyItem
        {
            public long IdNumber { get; set; }
            public RSReferenceCollectionBase Inputs { get; } = new RSReferenceCollectionBase();
        }

        /// <summary>
        /// An IO interface input that points back to its interface and carries the up event count
        /// that the row counter test checks.
        /// </summary>
        public class InputRecord : RSProxyItem
        {
            public long IdNumber { get; set; }
            public int UpEventsCounter { get; set; }
            public bool Inverted { get; set; }
            public IRSProxyItem IOInterface { get; set; }
            public IRSProxyItem IOInterfaceInputAction { get; set; }
        }

        /// <summary>
        /// A setting row: its type item's ID selects the kind of setting, Value holds the setting
        /// itself, and IOInterfaceID ties it to an interface number.
        /// </summary>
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
            // A fresh GUID in the name gives every test its own file. The two rows written match
            // the starting UpEventsCounter of 2.
            var file = Path.Combine(Path.GetTempPath(), "rows-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, new[] { "a", "b" });
            var ioInterface = new IOInterfaceRecord { IdNumber = 7 };
            var input = new InputRecord { IdNumber = 0, UpEventsCounter = 2, IOInterface = ioInterface, IOInterfaceInputAction = new RSProxyItem() };
            ioInterface.Inputs.Add(input);
            // Only calls passing true as the second argument get these lists; other arguments fall
            // back to the mock's defaults.
            TestEnvironment.Model.Setup(x => x.GetItems(RSEntityTypes.RSIOInterface, true)).Returns(new List<IRSProxyItem> { ioInterface });
            TestEnvironment.Model.Setup(x => x.GetItems(RSEntityTypes.RSIOInterfaceInput, true)).Returns(new List<IRSProxyItem> { input });
            // A static list, so it is replaced whole on every call. A FILE-typed setting whose
            // Value is the path links the file to interface 7.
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
            // An empty argument array is passed; the unit comes back configured from the settings
            // above.
            var unit = new FileRowCounter().testConnection(new string[0]);
            Assert.NotNull(unit);
            var triggers = new List<IOInterfaceInputTriggerEventArgs>();
            // Subscribing before the rows are appended lets every trigger of the next pass be
            // captured.
            unit.InputTrigger += (s, e) => triggers.Add(e);

            File.AppendAllLines(file, new[] { "c", "d", "e" });
            Assert.True(unit.doConnection());

            // Three appended rows give three triggers. The counter goes from 2 to 2 + 3 = 5.
            Assert.Equal(3, triggers.Count);
            Assert.All(triggers, t => Assert.Equal(7, t.IOInterfaceID));
            Assert.Equal(5, input.UpEventsCounter);
            // A second pass with no new rows still succeeds but raises no trigger, so the count
            // stays 3.
            Assert.True(unit.doConnection());
            Assert.Equal(3, triggers.Count);
        }

        [Fact]
        public void RunnerTurnsRowCounterTriggersIntoUpFlankEvents()
        {
            var (file, input) = ConfigureRowCounter();
            var raised = new List<ISystemEvent>();
            var dispatcher = new Mock<IEventDispatcher>();
            // Every event the runner raises through the dispatcher is collected in order.
            dispatcher.Setup(x => x.RaiseEvent(It.IsAny<ISystemEvent>())).Callback<ISystemEvent>(raised.Add);
            var runner = new IOInterfaceClientRunner(ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current, TestEnvironment.Model.Object, new Log(), dispatcher.Object, new Mock<IDispatcherHelper>().Object);
            var unit = new FileRowCounter().testConnection(new string[0]);
            // The runner hands each trigger of a unit to its input trigger handler.
            unit.InputTrigger += (IOInterfaceInputTriggerEvent)Delegate.CreateDelegate(typeof(IOInterfaceInputTriggerEvent), runner,
                typeof(IOInterfaceClientRunner).GetMethod("ExecuteIOInterfaceInputTrigger", BindingFlags.Instance | BindingFlags.NonPublic));

            // Two new rows give two triggers. Each becomes one up flank event whose input is the
            // very record the mocked model returned.
            File.AppendAllLines(file, new[] { "c", "d" });
            unit.doConnection();

            Assert.Equal(2, raised.Count);
            Assert.All(raised, e => Assert.Same(input, Assert.IsType<IOInterfaceInputUpFlankChangeEvent>(e).IOInterfaceInput));
        }

        /// <summary>
        /// A device record with the input and sample interval collections and the contact and flag
        /// fields that RSIoT uses.
        /// </summary>
        public class IoTRecord : RSProxyItem
        {
            public RSReferenceCollectionBase Inputs { get; } = new RSReferenceCollectionBase();
            public RSReferenceCollectionBase DataSampleIntervals { get; } = new RSReferenceCollectionBase();
            public DateTime LastContact { get; set; }
            public DateTime LastKnownCommunication { get; set; }
            public bool Update { get; set; }
            public bool TriggerCalibration { get; set; }
        }

        public class IoTInput : RSProxyItem
        {
            public long IdNumber { get; set; }
            public bool Status { get; set; }
        }

        public class CycleSignalActionRecord : RSProxyItem
        {
            public IRSProxyItem ProducingUnit { get; set; }
        }

        public class ProducingUnitRecord : RSProxyItem
        {
            public bool DisableCycleSignalStopHandling { get; set; }
            /// <summary>
            /// 3600 s by default, well above the 30 s gap that the cycle test feeds in.
            /// </summary>
            public double DefaultLongestCycleTime { get; set; } = 3600;
            public double DefaultShortestCycleTime { get; set; }
        }

        public class CycleRecord : RSProxyItem
        {
            public DateTime TimeStamp { get; set; }
            public DateTime LastTimeStamp { get; set; }
            public IRSProxyItem ProducingUnit { get; set; }
            public long Quantity { get; set; }
            public double? MinCycleTime { get; set; }
            public double? MaxCycleTime { get; set; }
        }

        [Fact]
        public void RsIotStatusMessagePublishesTheStatusWhenAnInputNumberHasNoRecord()
        {
            // Evaluated only for what its getter sets up; the value is discarded.
            _ = TestEnvironment.System;
            // A device record with input 0 only, and a status message from the device stored on
            // its topic before the unit's first connection pass.
            var device = new IoTRecord();
            device.Inputs.Add(new IoTInput { IdNumber = 0 });
            // A unique port makes the status topic unique, since MQTTManager.Current's message
            // list is shared.
            var unit = new RSIoT(new Log()) { CurrentPort = "port" + Guid.NewGuid().ToString("N"), IOInterfaceInstance = device };
            // Marked external and created now, so it is already waiting when doConnection runs.
            MQTTManager.Current.ActiveMessages.AddItem(new MQTTMessage { Topic = "rsproduction/rsiot/" + TestEnvironment.InstallationID + "/" + unit.CurrentPort + "/Status", Payload = "{\"io\": 0}", MessageCreated = DateTime.Now, ExternalMessage = true });
            var published = new List<IOInterfaceInputStatusEventArgs>();
            unit.StatusTrigger += (s, e) => published.Add(e);

            Assert.True(unit.doConnection());

            // Exactly one status event is published in the single connection pass.
            Assert.Single(published);
        }

        [Fact]
        public void CycleSignalsRecordTheTimeBetweenTwoCyclesOfAUnit()
        {
            _ = TestEnvironment.System;
            // The data model's proxy of a cycle signal action: a type named by its entity type id.
            var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("CycleSignalActionProxy"), AssemblyBuilderAccess.Run).DefineDynamicModule("CycleSignalActionProxy");
            // The instance of the generated subclass is cast back to the record type so its
            // ProducingUnit can be set.
            var action = (CycleSignalActionRecord)Activator.CreateInstance(module.DefineType(RSEntityTypes.RSCycleSignalAction.ToString(), TypeAttributes.Public, typeof(CycleSignalActionRecord)).CreateType());
            action.ProducingUnit = new ProducingUnitRecord { ID = Guid.NewGuid() };
            // Input 3 on interface 9 matches the InputNumber and IOInterfaceID of the triggers
            // below.
            var input = new InputRecord { IdNumber = 3, IOInterface = new IOInterfaceRecord { IdNumber = 9 }, IOInterfaceInputAction = action };
            var saved = new List<CycleRecord>();
            TestEnvironment.Model.Setup(x => x.GetItems(RSEntityTypes.RSIOInterfaceInput, true)).Returns(new List<IRSProxyItem> { input });
            // No work time items exist for the producing unit.
            TestEnvironment.Model.Setup(x => x.GetItems(RSEntityTypes.RSProducingUnitWorkTime, true)).Returns(new List<IRSProxyItem>());
            // Each CreateNew call returns a fresh cycle record, so the two saves hold two distinct
            // objects.
            TestEnvironment.Model.Setup(x => x.CreateNew(RSEntityTypes.RSProducingUnitCycle)).Returns(() => new CycleRecord());
            TestEnvironment.Model.Setup(x => x.Save(It.IsAny<CycleRecord>())).Callback<IRSProxyItem>(x => saved.Add((CycleRecord)x));
            var runner = new IOInterfaceClientRunner(ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current, TestEnvironment.Model.Object, new Log(), new Mock<IEventDispatcher>().Object, new Mock<IDispatcherHelper>().Object);
            // The private trigger handler is bound to this runner so it can be called like an
            // event handler.
            var trigger = (IOInterfaceInputTriggerEvent)Delegate.CreateDelegate(typeof(IOInterfaceInputTriggerEvent), runner,
                typeof(IOInterfaceClientRunner).GetMethod("ExecuteIOInterfaceInputTrigger", BindingFlags.Instance | BindingFlags.NonPublic));

            var first = new DateTime(2026, 3, 2, 10, 0, 0);
            // Two single-event triggers, with Data true, 30 s apart; each one's LastTimeStamp
            // equals its own timestamp.
            foreach (var time in new[] { first, first.AddSeconds(30) })
                trigger(null, new IOInterfaceInputTriggerEventArgs { InputNumber = 3, IOInterfaceID = 9, Data = true, timeStamp = time, LastTimeStamp = time, NumberOfEvents = 1 });

            // One cycle is saved per trigger. The second holds the 30 s between the two timestamps
            // as both its shortest and its longest cycle time.
            Assert.Equal(2, saved.Count);
            Assert.Equal(30, saved[1].MinCycleTime);
            Assert.Equal(30, saved[1].MaxCycleTime);
        }

        /// <summary>
        /// One class serves as the unit's entity and as the input entities. CurrentValue defaults
        /// to "1", the same value the reads return.
        /// </summary>
        public class PolledInput : RSProxyItem
        {
            public string Name { get; set; } = "input";
            public string Caption { get; set; } = "input";
            public string CurrentValue { get; set; } = "1";
            public string Quality { get; set; }
            public string Errormessage { get; set; }
            public IRSProxyItem InputMode { get; set; }
            public DateTime? LastChecked { get; set; }
            public DateTime? LastUpdated { get; set; }
            public DateTime? LastStatusChange { get; set; }
            public RSReferenceCollectionBase TriggerReadOnInputs { get; } = new RSReferenceCollectionBase();
        }

        [Fact]
        public void PolledReadAMinuteAfterTheLastIsReportedLate()
        {
            // An OPC UA unit polling an input every 1000 ms, whose input items are read once and
            // then again a minute after the previous read.
            var log = new Mock<ILog>();
            // The unit's environment is a mock whose Log is the mocked logger, so log calls can be
            // verified.
            var unit = new Component.IOInterface.Devices.OPCServer.OPCUA { CurrentDataInterfaceEntity = new PolledInput { Name = "unit" }, _environment = Mock.Of<IEnvironment>(x => x.Log == log.Object) };
            var item = new Component.IOInterface.DataInterfaceInputItem(unit) { InputEntity = new PolledInput(), Refreshrate = 1000 };
            var uaItem = new Component.IOInterface.Devices.OPCServer.OPCUAInputItem(unit) { OPCInput = new PolledInput(), Refreshrate = 1000 };
            item.ReadSuccess("1");
            uaItem.ReadSuccess("1");
            // After a first read, both items' LastChecked is moved one minute back. The next read
            // then sees a 60000 ms gap against a 1000 ms refresh rate.
            item.LastChecked = uaItem.LastChecked = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now.AddMinutes(-1);

            item.ReadSuccess("1");
            uaItem.ReadSuccess("1");

            // One late read message is logged for each of the two items.
            log.Verify(x => x.Information(It.Is<string>(m => m.StartsWith("Late read detected")), It.IsAny<string>()), Times.Exactly(2));
        }

        [Fact]
        public void MultiBitInputReadAgainWithTheSameValueIsNotUpdated()
        {
            // An 8-bit input and a 16-bit OPC UA input, both read as 5, last updated a minute ago
            // and then read as 5 again.
            var unit = new Component.IOInterface.Devices.OPCServer.OPCUA { CurrentDataInterfaceEntity = new PolledInput { Name = "unit" }, _environment = Mock.Of<IEnvironment>(x => x.Log == new Mock<ILog>().Object) };
            // The entity type IDs select the 8-bit and 16-bit input kinds.
            var item = new Component.IOInterface.DataInterfaceInputItem(unit) { InputEntity = new PolledInput { EntityTypeID = Component.IOInterface.DataInterfaceTypes.BoolInput8Bit }, Refreshrate = 1000 };
            var uaItem = new Component.IOInterface.Devices.OPCServer.OPCUAInputItem(unit) { OPCInput = new PolledInput { EntityTypeID = Component.IOInterface.Devices.OPCServer.OPCTypes.OPCBoolInput16Bit }, Refreshrate = 1000 };
            item.ReadSuccess("5");
            uaItem.ReadSuccess("5");
            // LastUpdated is moved a minute back so that any update by the next read would show as
            // a change.
            var earlier = item.LastUpdated = uaItem.LastUpdated = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now.AddMinutes(-1);

            item.ReadSuccess("5");
            uaItem.ReadSuccess("5");

            // Reading 5 again leaves LastUpdated as it was on both items.
            Assert.Equal(earlier, item.LastUpdated);
            Assert.Equal(earlier, uaItem.LastUpdated);
        }
    }
}
