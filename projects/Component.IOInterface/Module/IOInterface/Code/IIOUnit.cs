using System;
using System.Net.NetworkInformation;

namespace Module.IOInterface.Code
{
	public delegate void IOInterfaceInputStatusTrigger(object sender, IOInterfaceInputStatusTriggerArgs e);
	public delegate void IOInterfaceInputStatusEvent(object sender, IOInterfaceInputStatusEventArgs e);
	public delegate void IOInterfaceInputTriggerEvent(object sender, IOInterfaceInputTriggerEventArgs e);

	public delegate void LostConnection(object sender, EventArgs e);


	/// <summary>
	/// Contract shared by every I/O unit type. Callers see digital inputs, analog inputs and
	/// outputs through these members, and do not depend on how a unit talks to its hardware.
	/// </summary>
	public interface IIOUnit
	{
		#region Methods

		/// <summary>
		/// SetOutput and SetInputFilterTime connect on demand and disconnect afterwards, so callers
		/// need not call this first for those operations.
		/// </summary>
		bool doConnection();
		int NumberOfInputs { get; }
		int NumberOfAnalogInputs { get; }
		int NumberOfOutputs { get; }
		string[] InputNames { get; }
		string[] OutputNames { get; }
		string[] AnalogInputNames { get; }
		bool DefinedInputtypes { get; }
		Guid[] InputTypes { get; }
		/// <summary>
		/// also disconnects the i/o interface
		/// </summary>
		#region public IIOUnit testConnection(string[] TakenPorts)

		IIOUnit testConnection(string[] TakenPorts);

		#endregion public IIOUnit testConnection(string[] TakenPorts)

		/// <summary>
		/// connects, if not connected, sets the output and disconnects
		/// </summary>
		#region public void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue)

		void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue);

		#endregion public void SetOutput(int outputNumber, bool newState,bool pulse, string AnalogValue)

		/// <summary>
		/// connects, if not connected, sets the input filter time sets empty to not triggered and
		/// disconnects
		/// </summary>
		#region public void SetInputFilterTime(int inputNumber, long timeInMilliseconds)

		void SetInputFilterTime(int inputNumber, long timeInMilliSeconds);

		#endregion public void SetInputFilterTime(int inputNumber,long timeInMilliSeconds)

		#region public void TriggerAnalogReading(int analogInputNumber)

		void TriggerAnalogReading(int analogInputNumber);

		#endregion public void TriggerAnalogReading(int analogInputNumber)

		/// <summary>
		/// Analog values are passed as strings, matching the AnalogValue parameter of SetOutput, so
		/// a unit decides how to format and parse them.
		/// </summary>
		string ReadAnalogValue(int analogInputNumber);


		/// <summary>
		/// The ID can also be reached through setIOInterfaceID and getIOInterfaceID;
		/// implementations must keep the property and those methods in agreement.
		/// </summary>
		long IOInterfaceID { get; set; }

		#region public IIOUnit clone()

		/// <summary>
		/// Returns an IIOUnit, as testConnection does, so callers can get a separate unit object
		/// without knowing its concrete type.
		/// </summary>
		IIOUnit clone();

		#endregion public IIOUnit clone()

		#region public string getPortName()

		string GetPortName();

		#endregion public string getPortName()

		#region public event IOInterfaceInputTriggerEvent InputTrigger

		/// <summary>
		/// positive edge on input: single edge, pos and neg edge can be triggered here
		/// </summary>
		event IOInterfaceInputTriggerEvent InputTrigger;

		#endregion public event IOInterfaceInputTriggerEvent InputTrigger

		#region public event IOInterfaceInputStatusEvent StatusTrigger

		/// <summary>
		/// Statusupdate of the complete input register
		/// </summary>
		event IOInterfaceInputStatusEvent StatusTrigger;

		#endregion public event IOInterfaceInputStatusEvent StatusTrigger

		// returns the communicationTimeout saved in Database locally in Process as milliseconds
		#region public int CommunicationTimeout

		int CommunicationTimeout { get; set; }

		#endregion public int CommunicationTimeout

		void setIOInterfaceID(long newID);

		long getIOInterfaceID();

		#region public bool[] GetCurrentInputStatus()

		string UnitModel { get; }

		bool[] GetCurrentInputStatus();

		#endregion public bool[] GetCurrentInputStatus()

		#region public object IOInterfaceInstance

		/// <summary>
		/// Typed as object, so callers must cast it to the concrete type the unit stores.
		/// </summary>
		object IOInterfaceInstance { get; set; }

		#endregion public object IOInterfaceInstance

		#region public bool IsDisposable

		bool IsDisposable { get; }

		#endregion public bool IsDisposable

		#region public bool DisableInputStatusRead

		bool DisableInputStatusRead
		{
			get;
		}

		#endregion public bool DisableInputStatusRead

		#region public bool OnlyDirectStatus

		/// <summary>
		/// No input status read/write done in add/remove listener
		/// </summary>
		bool OnlyDirectStatus
		{
			get;
		}

		#endregion public bool OnlyDirectStatus

		#endregion Methods

		/// <summary>
		/// Separate from GetPortName and UnitModel, which are also declared here.
		/// </summary>
		string GetName();
	}
}
