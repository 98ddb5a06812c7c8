/*
 * Treats a text file as one digital input, raising one input event for each line added to the file
 * since the last poll. testConnection picks the first file path from the FILE-type interface
 * settings that is not already taken and that exists, and stores it in port. IOInterfaceID finds
 * its setting by matching that port value. doConnection compares the file's line count with the
 * UpEventsCounter stored on the interface's first input, raises InputTrigger once per extra line,
 * and then saves the new count. Both IOInterfaceID and doConnection depend on port, which only
 * testConnection and clone assign.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace Component.IOInterface.Devices.FileRowCounter
{
    public class FileRowCounter : IIOUnit
    {
        /// <summary>
        /// The file path: it is both the file that gets read and the key used to find this unit's
        /// FILE setting.
        /// </summary>
        private string port = "";
        /// <summary>
        /// Cached interface entity, filled on first access of CurrentIOInterface.
        /// </summary>
        object currentIOInterface;
        object _iointerfaceInstance;

        /// <summary>
        /// The name combines the current time with the ID resolved from port, so it differs on
        /// every call.
        /// </summary>
        public string GetName()
        {
            return string.Format("New IOInterface {0} / {1}", RSDateTime.Now, getIOInterfaceID());
        }

        public bool DefinedInputtypes { get { return false; } }

        public Guid[] InputTypes { get { return new Guid[]{}; } }        
        
        /// <summary>
        /// Looks up the interface entity whose IdNumber equals IOInterfaceID and caches it; a null
        /// result is not cached, so the lookup runs again on the next access.
        /// </summary>
        private dynamic CurrentIOInterface
        {
            get
            {
                if (currentIOInterface == null)
                {
                    currentIOInterface = Environment.Current.Model.GetItems(RSEntityTypes.RSIOInterface, true).FirstOrDefault(x => ((dynamic)x).IdNumber == IOInterfaceID);
                }
                return currentIOInterface;
            }
        }

        /// <summary>
        /// Returns true only when the file exists, the interface entity is found and it has at
        /// least one input; the first input carries the running line count.
        /// </summary>
        public bool doConnection()
        {
            bool exists = File.Exists(port);
            if(exists && CurrentIOInterface != null)
            {
                var Inputs = (RSReferenceCollectionBase)(CurrentIOInterface.Inputs);
                dynamic x = Inputs.FirstOrDefault();
                if(x != null)
                {
                    // The count of lines already reported. For example, a stored 5 with an 8-line
                    // file gives 3 events, and 8 is then saved.
                    int value = x.UpEventsCounter;
                    var lines = File.ReadAllLines(port).Count();
                    if (value < lines)
                    {
                        // One event per new line, all on input 0 with Data true and the same kind
                        // of timestamp.
                        for (int i=0; i< lines - value; i++)
                        {
                            IOInterfaceInputTriggerEventArgs args = new IOInterfaceInputTriggerEventArgs();
                            args.InputNumber = 0;
                            args.Data = true;
                            args.InputType = IOInterfaceSignalInputTypes.DigitalInput;
                            args.IOInterfaceID = IOInterfaceID;
                            args.timeStamp = RSDateTime.Now;

                            InputTrigger(this, args);
                        }
                    }
                    // Stored even when the file has fewer lines than the count, so after
                    // truncation no events fire and counting restarts from the shorter length.
                    x.UpEventsCounter = lines;
                    Environment.Current.Model.Save(x);
                    return true;
                }
            }

            return false;
        }

        public virtual bool DisableInputStatusRead
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A single input, matching the one entry in InputNames and the one-element array from
        /// GetCurrentInputStatus.
        /// </summary>
        public int NumberOfInputs
        {
            get
            {
                return 1;
            }
        }

        public int NumberOfAnalogInputs
        {
            get
            {
                return 0;
            }
        }

        public int NumberOfOutputs
        {
            get
            {
                return 0;
            }
        }

        public string[] InputNames
        {
            get
            {
                string[] names = new string[]
                {
                       "Row counter"
                };

                return names;
            }
        }

        public string[] OutputNames
        {
            get
            {
                return new string[]
                {};
            }
        }

        public string[] AnalogInputNames
        {
            get
            {
                string[] names = new string[]
                {
                };

                return names;
            }
        }

        public IIOUnit testConnection(string[] TakenPorts)
        {
            List<string> LoadedPorts = new List<string>();
            // Collects the Value of every FILE-type setting as a candidate path.
            LoadedPorts.AddRange(IOInterfaceClientRunner.IOInterfaceSettings
                .Where(x => ((dynamic)x).IOInterfaceSettingType.ID == RSEntityTypes.RSIOInterfaceSetting_Type_FILE)
                .Select(x => (string)((dynamic)x).Value)
                 );
            // The first candidate that matches no entry in TakenPorts and whose file exists is
            // kept in port, and this instance is returned; null means no candidate qualified.
            for (int j = 0; j < LoadedPorts.Count; j++)
            {
                bool bIsTaken = false;
                foreach (string TakenPort in TakenPorts)
                {
                    if (LoadedPorts[j] == TakenPort)
                    {
                        bIsTaken = true;
                    }
                }

                if (!bIsTaken)
                {
                    port = LoadedPorts[j];
                    string port_test = port;
                    try
                    {
                        if (File.Exists(port_test))
                        {
                            return this;
                        }
                    }
                    catch { }
                }
            }

            return null;
        }

        public void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue)
        {
            
        }

        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds)
        {
            
        }

        public void TriggerAnalogReading(int analogInputNumber)
        {
            //Not Implemented
        }

        public string ReadAnalogValue(int analogInputNumber)
        {
            return "";
        }

        /// <summary>
        /// Both accessors search for the FILE setting whose Value equals port. The setter writes
        /// the ID onto that setting and does nothing when none matches; the getter returns -1 when
        /// none matches.
        /// </summary>
        public long IOInterfaceID
        {
            set
            {
                dynamic setting = IOInterfaceClientRunner.IOInterfaceSettings
                    .FirstOrDefault(x => ((dynamic)x).IOInterfaceSettingType.ID == RSEntityTypes.RSIOInterfaceSetting_Type_FILE
                        && ((dynamic)x).Value == port
                    );
                if (setting != null)
                {
                    setting.IOInterfaceID = value;
                }
            }
            get
            {
                dynamic setting = IOInterfaceClientRunner.IOInterfaceSettings
                    .FirstOrDefault(x => ((dynamic)x).IOInterfaceSettingType.ID == RSEntityTypes.RSIOInterfaceSetting_Type_FILE
                        && ((dynamic)x).Value == port
                    );
                if (setting != null)
                {
                    return setting.IOInterfaceID;
                }
                return -1;
            }
        }

        /// <summary>
        /// Only port is copied, so the clone resolves its interface entity and ID again on its own.
        /// </summary>
        public IIOUnit clone()
        {
            return new FileRowCounter()
            {
                port = this.port
            };
        }

        public string GetPortName()
        {
            return port;
        }

        public event IOInterfaceInputTriggerEvent InputTrigger;

        public event IOInterfaceInputStatusEvent StatusTrigger;

        /// <summary>
        /// Fixed at 100; assigned values are discarded.
        /// </summary>
        public int CommunicationTimeout
        {
            get
            {
                return 100;
            }
            set
            {

            }
        }

        public void setIOInterfaceID(long newID)
        {
            IOInterfaceID = newID;
        }

        public long getIOInterfaceID()
        {
            return IOInterfaceID;
        }

        public string UnitModel
        {
            set
            {

            }
            get
            {
                return "File row counter";
            }
        }

        /// <summary>
        /// The file has no live state, only counted lines, so the single input always reads false.
        /// </summary>
        public bool[] GetCurrentInputStatus()
        {
            return new bool[1];
        }

        public object IOInterfaceInstance
        {
            set
            {
                _iointerfaceInstance = value;
            }
            get
            {
                return _iointerfaceInstance;
            }
        }

        public bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        public virtual bool OnlyDirectStatus { get { return false; } }
    }
}
