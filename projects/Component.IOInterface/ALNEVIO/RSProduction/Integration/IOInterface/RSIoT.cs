using System;
using ALNEVIO.RSProduction.Data.Client.Model;
using Module.IOInterface.Code;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : IIOUnit
    {
        #region Events
        /// <summary>
        /// Triggered when some inpuTrigger event is received
        /// </summary>
        public event IOInterfaceInputTriggerEvent InputTrigger;

        /// <summary>
        /// triggered when some input change is received
        /// </summary>
        public event IOInterfaceInputStatusEvent StatusTrigger;
        #endregion

        #region Class variables
        private long ioInterfaceID = -1;
        private int communicationTimeout = 120;
        private string unitModel = "RSIoT";
        /// <summary>
        /// Sized for the largest hardware variant (12 inputs); version 1 units only use the first 9
        /// slots.
        /// </summary>
        private bool[] inputStatus = new bool[12];
        /// <summary>
        /// Initialized at construction, so the time since the last message counts from creation
        /// until a first message arrives.
        /// </summary>
        private DateTime lastMessageRecieved = RSDateTime.Now;

        private string xAxleDimensionGuid = "9300878b-0f16-4b88-b1fe-270fdd0ff2e8";
        private string yAxleDimensionGuid = "cfe51cbd-3849-4c48-8070-0996019e2dea";
        private string zAxleDimensionGuid = "f1bd9a4e-5963-4b7e-a7e9-34b03243fc78";
        private string xFrequencyDimensionGuid = "5c2bf9a8-86ab-4255-8662-3b9d11b6566b";
        private string yFrequencyDimensionGuid = "1b18d1cd-0932-4762-bb3b-a473d9058746";
        private string zFrequencyDimensionGuid = "17e509f4-13bd-4ed2-8f40-38fff3446f1f";
        #endregion

        #region Variables
        /// <summary>
        /// -1 means no event package has been handled yet.
        /// </summary>
        int lastHandledPackage = -1;

        //Vibration analyzis
        private bool vibrationAnalyzisActive;
        private dynamic currentArticle = null;
        private dynamic currentWorktime = null;
        private bool disableSendAccSettings = false;

        //Hardware version
        private int hardwareVersion = 1;

        private ILog log;
        #endregion

        #region Properties

        /// <summary>
        /// The number of inputs on the IOITerface
        /// </summary>
        public int NumberOfInputs
        {
            get
            {
                // Hardware version 2 adds three energy level inputs on top of the 9 of version 1.
                if (hardwareVersion == 2) return 12;
                return 9;
            }
        }

        /// <summary>
        /// The number of analog inputs
        /// </summary>
        public int NumberOfAnalogInputs
        {
            get { return 0; }
        }

        /// <summary>
        /// The number of outputs on the IOINterface
        /// </summary>
        public int NumberOfOutputs
        {
            get { return 0; }
        }

        private string UpdateTopic
        {
            get
            {
                return MqttTopicBase + "/update";
            }
        }

        private string ArticleTopic
        {
            get
            {
                return MqttTopicBase + "/article";
            }
        }

        private string CommandTopic
        {
            get
            {
                return MqttTopicBase + "/command";
            }
        }

        private string LearnTopic
        {
            get
            {
                return MqttTopicBase + "/learn";
            }
        }

        private string AccDataTriggerTopic
        {
            get
            {
                return MqttTopicBase + "/accDataTrigger";
            }
        }

        private string InputTriggerTopic
        {
            get
            {
                return MqttTopicBase + "/inputTrigger";
            }
        }

        private string GetCurrentSettingsTopic
        {
            get
            {
                return MqttTopicBase + "/getcurrentsettings";
            }
        }

        private string EventPackageResponceTopic
        {
            get
            {
                return MqttTopicBase + "/eventpackageresponce";
            }
        }

        private string StatusTopic
        {
            get
            {
                // Topic suffixes mix casing ("Status" vs "update"); MQTT topics are
                // case-sensitive, so they must match the unit's spelling exactly.
                return MqttTopicBase + "/Status";
            }
        }

        private string Input_EventTopic
        {
            get
            {
                return MqttTopicBase + "/Input_Event";
            }
        }

        private string Input_EventPackageTopic
        {
            get
            {
                return MqttTopicBase + "/Input_EventPackage";
            }
        }

        private string AccDataSettingsTopic
        {
            get
            {
                return MqttTopicBase + "/AccDataSetting";
            }
        }

        private string AccDataTopic
        {
            get
            {
                return MqttTopicBase + "/AccData";
            }
        }

        private string ConnectTopic
        {
            get
            {
                return MqttTopicBase + "/Connect";
            }
        }

        private string ServerVersionTopic
        {
            get
            {
                return MqttTopicBase + "/serverversion";
            }
        }


        private IEnvironment Environment
        {
            // Resolved on each access, so topic names follow whatever environment is current at
            // the time of use.
            get { return ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current; }
        }

        /// <summary>
        /// If the status can only be read once
        /// </summary>
        public virtual bool OnlyDirectStatus
        {
            // Status is taken once from the instance rather than read again.
            get { return true; }
        }

        /// <summary>
        /// The names of the inputs
        /// </summary>
        public string[] InputNames
        {

            // Always returns 12 names even on version 1 hardware, where the last three read "Not
            // used"; index order must match InputTypes and the inputStatus slots.
            get { return new string[] { "Input 1", "Input 2", "Input 3", "Input 4", "Input 5", "Input 6", "Input 7", "Input 8", "Cycle analysis input", hardwareVersion == 2 ? "Energy level input 1" : "Not used", hardwareVersion == 2 ? "Energy level input 2" : "Not used", hardwareVersion == 2 ? "Energy level input 3" : "Not used" }; }
        }

        /// <summary>
        /// If the driver defines the inputtypes (only used if implemented)
        /// </summary>
        public bool DefinedInputtypes
        {
            get { return true; }
        }

        /// <summary>
        /// The guids of the inputtypes (only used if implemented)
        /// </summary>
        public Guid[] InputTypes
        {
            // Parallel to InputNames: slots 0-7 are plain inputs and slots 8-11 are energy inputs,
            // so reordering either array breaks the pairing by index.
            get { return new Guid[] { RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceInput, RSEntityTypes.RSIOInterfaceEnergyInput, RSEntityTypes.RSIOInterfaceEnergyInput, RSEntityTypes.RSIOInterfaceEnergyInput, RSEntityTypes.RSIOInterfaceEnergyInput }; }
        }

        /// <summary>
        /// The names of the outputs
        /// </summary>
        public string[] OutputNames
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// The names of the analog inputs
        /// </summary>
        public string[] AnalogInputNames
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// The id of the IOInterface used to identify bus
        /// </summary>
        public long IOInterfaceID
        {
            get
            {
                return ioInterfaceID;
            }
            set
            {
                ioInterfaceID = value;
            }
        }

        /// <summary>
        /// The communicationTimeout defined for the IOInterface, not used for MQTT
        /// </summary>
        public int CommunicationTimeout
        {
            get
            {
                return communicationTimeout;
            }
            set
            {
                communicationTimeout = value;
            }
        }

        /// <summary>
        /// The model as reported by the IOInterface
        /// </summary>
        public string UnitModel
        {
            get
            {
                // The reported model follows the hardware version; it cannot be assigned, the
                // setter always throws.
                if (hardwareVersion == 2) return "RS IoT B";
                return "RS IoT";
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Contains the wpf class or the com class
        /// </summary>
        public dynamic IOInterfaceInstance
        {
            get
            {
                return ioInterfaceInstance;
            }
            set
            {
                // The status copy below runs on every assignment, so setting the instance also
                // overwrites the cached input statuses.
                ioInterfaceInstance = value;

                // Reflects over the instance dynamically, so it must expose an Inputs collection
                // whose items have IdNumber and Status; a missing member fails at runtime, not
                // compile time.
                foreach (dynamic input in ((dynamic)ioInterfaceInstance).Inputs)
                {
                    // Inputs whose IdNumber falls outside the 12-slot status array are skipped, so
                    // a larger index is ignored rather than throwing. A negative IdNumber passes
                    // this check and is not guarded here.
                    if (inputStatus.Length >= input.IdNumber + 1)
                    {
                        inputStatus[input.IdNumber] = input.Status;
                    }
                }
            }
        }
        #endregion

        private object ioInterfaceInstance;

        /// <summary>
        /// If the IOInterface needs to be disposed
        /// </summary>
        public bool IsDisposable
        {
            get { return false; }
        }

        /// <summary>
        /// The currect port communication is established on
        /// </summary>
        public string CurrentPort
        {
            get
            {
                return currentPort;
            }

            set
            {
                currentPort = value;
            }
        }

        //Var: the communication port the RsIot is conected on
        string currentPort;

        /// <summary>
        /// The MQTT server uses a base topic that is structued by installation/port
        /// This property is used to access the base topic.
        /// The base topic is rsproduction/rsiot/installation/port
        /// </summary>
        private string MqttTopicBase
        {
            get
            {
                // Every topic below is built from this base, so the installation ID and port are
                // read on each access. A null or empty currentPort yields a base ending in "/",
                // e.g. "rsproduction/rsiot/<installation>/" with nothing after the slash.
                return "rsproduction/rsiot/" + Environment.InstallationID.ToString() + "/" + currentPort;
            }
        }


        /// <summary>
        /// Instantiates the RSIoT class
        /// </summary>
        public RSIoT(ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Clones the IIOUnit
        /// </summary>
        public IIOUnit clone()
        {
            // Copies only port, interface ID and hardware version; the interface instance, cached
            // input statuses, timeout and vibration state start fresh in the clone.
            return new RSIoT(log)
            {
                CurrentPort = currentPort,
                IOInterfaceID = IOInterfaceID,
                hardwareVersion = hardwareVersion
            };
        }

        /// <summary>
        /// The RSIot class does not have any status topic, thus this has to be true, forcing the driver to poll the inputs instead
        /// </summary>
        public bool DisableInputStatusRead
        {
            // Always true, so callers must poll inputs instead of reading a status.
            get { return true; }
        }

        /// <summary>
        /// Empty
        /// </summary>
        public string GetName()
        {
            // Always returns an empty string.
            return "";
        }

        //first run is used for trying an auto connection
        bool firstRun = true;

    }
}
