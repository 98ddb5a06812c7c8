/*
 * Sets boolean outputs on the current OPC server for an IO unit, with fixed or no-op answers for
 * the remaining unit members. SetOutput looks up the output by number among the server's outputs,
 * compares its stored value and calls WriteValue only when the state changes, logging the change
 * or any failure.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.MQTT;
using Module.IOInterface.Code;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class LegacyOPCBase : IIOUnit
    {
        public void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue)
        {
            // Picks the first BoolOutput whose OutputNumber matches; an unknown number yields null
            // and the call does nothing.
            dynamic Output = ((RSReferenceCollectionBase)CurrentOPCServer.Outputs).FirstOrDefault(x => x.EntityTypeID == DataInterfaceTypes.BoolOutput && ((dynamic)x).OutputNumber == outputNumber);

            if (Output != null)
            {
                var val = false;

                // If CurrentValue does not parse as a boolean, val stays false, so only a request
                // for true causes a write.
                bool.TryParse(Output.CurrentValue, out val);

                if (val != newState)
                {
                    _environment.Log.Information("Changing output value to " + newState.ToString() + " on output " + Output.Caption, LogSection);
                    try
                    {
                        // The stored value becomes whatever WriteValue returns; on an exception it
                        // keeps its old value and the error is logged, not rethrown.
                        Output.CurrentValue = WriteValue(newState, Output);
                    }
                    catch (Exception ex)
                    {
                        _environment.Log.UnhandledException("Exception when changing output value to " + newState.ToString() + " on output " + Output.Caption, ex, LogSection);
                    }

                }
            }
        }

        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds)
        {
            //no change of debouce
        }

        public void TriggerAnalogReading(int analogInputNumber)
        {
            //no need for analog reading
        }
        public string ReadAnalogValue(int analogInputNumber)
        {
            return "";
        }
        public long IOInterfaceID { get { return getIOInterfaceID(); } set { setIOInterfaceID(value); } }


        public string GetPortName()
        {
            // Name and address are joined with no separator.
            return this.CurrentOPCServer.Name + this.CurrentOPCServer.ServerAdress;

        }

        public event IOInterfaceInputTriggerEvent InputTrigger;
        public event IOInterfaceInputStatusEvent StatusTrigger;
        /// <summary>
        /// Reads always return 1000 ms; assigned values are discarded.
        /// </summary>
        public int CommunicationTimeout { get { return 1000; } set { } }
    }
}
