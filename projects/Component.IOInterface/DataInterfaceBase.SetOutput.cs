/*
 * Implements the output side of an IIOUnit. SetOutput looks up a bool output entity by its number
 * and compares its stored value with the requested state. It writes only when the two differ,
 * logging the change and any failure. Analog, filter-time and timeout members return fixed values
 * or do nothing. The ID property passes through to getIOInterfaceID and setIOInterfaceID.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Module.IOInterface.Code;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        public void SetOutput(int outputNumber, bool newState, bool pulse, string analogValue)
        {
            // Only BoolOutput entities are searched, and the first one with a matching
            // OutputNumber is taken; if none matches, the result is null and the call does
            // nothing.
            dynamic controllerOutput =
            (from x in (RSReferenceCollectionBase)CurrentDataInterfaceEntity.Outputs
             where (x.EntityTypeID == DataInterfaceTypes.BoolOutput && ((dynamic)x).OutputNumber == outputNumber)
             select x).FirstOrDefault();

            if (controllerOutput!=null)
            {
                bool oldState = false;
                // TryParse leaves oldState false when CurrentValue is not a bool string, so a
                // request for false on such an output is skipped.
                bool.TryParse(controllerOutput.CurrentValue, out oldState);
                if (oldState != newState)
                {
                    _environment.Log.Information("Changing output value to " + newState + " on output " + controllerOutput.Caption, LogSection);
                    try
                    {
                        // CurrentValue takes whatever WriteValue returns; if it throws,
                        // CurrentValue keeps its old value.
                        controllerOutput.CurrentValue = WriteValue(newState, controllerOutput);
                    }
                    catch (Exception ex)
                    {
                        _environment.Log.UnhandledException("Exception when changing output value to " + newState + " on output " + controllerOutput.Caption, ex, LogSection);
                    }
                }
            }
        }

        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds)
        {
            //do nothing
        }

        public void TriggerAnalogReading(int analogInputNumber)
        {
            //do nothing
        }

        public string ReadAnalogValue(int analogInputNumber)
        {
            //do nothing
            return "";
        }

        public long IOInterfaceID
        {
            get
            {
               return getIOInterfaceID();
            }
            set
            {
                setIOInterfaceID(value);
            }
        }

        public string GetPortName()
        {
            // Name and ServerAdress are joined with no separator.
            return CurrentDataInterfaceEntity.Name + CurrentDataInterfaceEntity.ServerAdress;
        }

        public event IOInterfaceInputTriggerEvent InputTrigger;

        public event IOInterfaceInputStatusEvent StatusTrigger;

        /// <summary>
        /// CommunicationTimeout - not in use here
        /// </summary>
        public int CommunicationTimeout
        {
            get
            {
                // Always 1000, and the setter discards any value it is given.
                return 1000;
            }
            set
            {
                //Ignore in this case
            }
        }
    }
}
