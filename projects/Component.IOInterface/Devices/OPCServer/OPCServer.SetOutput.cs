/*
 * Looks up a boolean OPC output on the current server by its number and writes a new state to it
 * only when the state differs from the stored value, logging the change and any exception. The
 * remaining members fill out the IIOUnit contract: the ID is routed through get/set helpers, the
 * port name joins two server fields, and the timeout reads as a fixed value.
 */
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Xml.XPath;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
        public void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue)
        {
            // Only entries whose EntityTypeID is OPCBoolOutput and whose OutputNumber equals
            // outputNumber match. The first match wins, and no match means the call does nothing.
            dynamic opcOutput = ((RSReferenceCollectionBase)CurrentOPCServer.OPCOutputs).FirstOrDefault(x => (x.EntityTypeID == OPCTypes.OPCBoolOutput) && (((dynamic)x).OutputNumber == outputNumber));
            if ((opcOutput != null))
            {
                //only set if the value is not the same...
                bool currentState = false;
                // If CurrentValue does not parse as a bool, currentState stays false, so a request
                // for true writes and a request for false is skipped.
                bool parsed = bool.TryParse(opcOutput.CurrentValue, out currentState);
                // A stored "True" with newState true skips both the log and the write.
                if (!(currentState == newState))
                {
                    _environment.Log.Information("Changing output value to " + newState.ToString() + " on output " + opcOutput.Caption, LogSection);
                    try
                    {
                        // CurrentValue takes whatever WriteValue returns. If it throws, the stored
                        // value keeps its old state, so the next call compares against that.
                        opcOutput.CurrentValue = WriteValue(newState, opcOutput);
                    }
                    catch (Exception exp)
                    {
                        // The exception is logged and not rethrown, so the caller gets no signal
                        // of failure.
                        _environment.Log.UnhandledException("Exception when changing output value to " + newState.ToString() + " on output " + opcOutput.Caption, exp, LogSection);
                    }
                }                
            }
        }
 
        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds)
        {
        }
        public void TriggerAnalogReading(int analogInputNumber)
        {
        }
        public string ReadAnalogValue(int analogInputNumber)
        {
            return "";
        }
        
        public long IOInterfaceID
        {
            get
            {
                return getIOInterfaceID();
            }
            set { setIOInterfaceID(value); }
        }
              
        public string GetPortName()
        {
            // The two fields are joined with no separator, so Name "A" and ServerAdress "B" give
            // "AB".
            return CurrentOPCServer.Name + CurrentOPCServer.ServerAdress;
        }
        public event IOInterfaceInputTriggerEvent InputTrigger;
        public event IOInterfaceInputStatusEvent StatusTrigger;


        public int CommunicationTimeout
        {
            get
            {
                // The getter always returns 1000, whatever was assigned.
                return 1000;
            }
            set
            {
            }
        }
    }
}
