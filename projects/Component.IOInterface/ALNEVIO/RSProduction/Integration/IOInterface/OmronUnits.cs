// Stands in for the Omron CP1L PLC drivers (Ethernet, PB Ethernet and USB) that the IO interface
// lists among its devices. No such unit can be reached here: testConnection finds none, so the
// runner goes on to the other devices.
using System;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    /// <summary>
    /// Every IIOUnit member is implemented here, so each model class supplies only UnitModel, which
    /// GetName returns; the models differ in nothing else.
    /// </summary>
    public abstract class OmronUnit : IIOUnit
    {
        protected readonly ILog log;

        protected OmronUnit(ILog log)
        {
            this.log = log;
        }

        public abstract string UnitModel { get; }
        /// <summary>
        /// doConnection always reports failure.
        /// </summary>
        public bool doConnection() { return false; }
        /// <summary>
        /// The counts are zero and every name or type array is a new empty array on each call, so
        /// loops over inputs, outputs or analog inputs do nothing.
        /// </summary>
        public int NumberOfInputs { get { return 0; } }
        public int NumberOfAnalogInputs { get { return 0; } }
        public int NumberOfOutputs { get { return 0; } }
        public string[] InputNames { get { return new string[0]; } }
        public string[] OutputNames { get { return new string[0]; } }
        public string[] AnalogInputNames { get { return new string[0]; } }
        public bool DefinedInputtypes { get { return false; } }
        public Guid[] InputTypes { get { return new Guid[0]; } }
        public IIOUnit testConnection(string[] TakenPorts) { return null; }
        /// <summary>
        /// The output, filter and analog calls have empty bodies and change no state.
        /// </summary>
        public void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue) { }
        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds) { }
        public void TriggerAnalogReading(int analogInputNumber) { }
        public string ReadAnalogValue(int analogInputNumber) { return ""; }
        /// <summary>
        /// setIOInterfaceID and getIOInterfaceID read and write this same property.
        /// </summary>
        public long IOInterfaceID { get; set; }
        /// <summary>
        /// clone returns this instance, not a copy, so a clone shares IOInterfaceID,
        /// CommunicationTimeout and IOInterfaceInstance with its source.
        /// </summary>
        public IIOUnit clone() { return this; }
        public string GetPortName() { return ""; }
        /// <summary>
        /// The event accessors discard handlers, so subscribing never fails and no trigger is ever
        /// raised.
        /// </summary>
        public event IOInterfaceInputTriggerEvent InputTrigger { add { } remove { } }
        public event IOInterfaceInputStatusEvent StatusTrigger { add { } remove { } }
        public int CommunicationTimeout { get; set; }
        public void setIOInterfaceID(long newID) { IOInterfaceID = newID; }
        public long getIOInterfaceID() { return IOInterfaceID; }
        /// <summary>
        /// Empty, matching NumberOfInputs of zero.
        /// </summary>
        public bool[] GetCurrentInputStatus() { return new bool[0]; }
        public object IOInterfaceInstance { get; set; }
        public bool IsDisposable { get { return true; } }
        public bool DisableInputStatusRead { get { return false; } }
        public bool OnlyDirectStatus { get { return false; } }
        public string GetName() { return UnitModel; }
    }

    public class Omron_CP1L_L14D11_Ethernet : OmronUnit
    {
        public Omron_CP1L_L14D11_Ethernet(ILog log) : base(log) { }
        public override string UnitModel { get { return "Omron CP1L-L14D11 Ethernet"; } }
    }

    public class Omron_CP1L_L14D11_PB_Ethernet : OmronUnit
    {
        /// <summary>
        /// Unlike the other two models, this one has no log parameter and passes null to the base.
        /// </summary>
        public Omron_CP1L_L14D11_PB_Ethernet() : base(null) { }
        public override string UnitModel { get { return "Omron CP1L-L14D11 PB Ethernet"; } }
    }

    public class Omron_CP1L_USB : OmronUnit
    {
        public Omron_CP1L_USB(ILog log) : base(log) { }
        public override string UnitModel { get { return "Omron CP1L USB"; } }
    }
}
