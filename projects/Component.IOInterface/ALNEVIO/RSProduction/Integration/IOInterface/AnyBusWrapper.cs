/*
 * Adapts a reflected network gateway object to the IIOUnit interface. Every EventArgs type in the
 * gateway class's namespace becomes a group of inputs: its short, int and bool properties get
 * consecutive digital input numbers and all other properties get consecutive analog input numbers.
 * testConnection picks an unused configured address and calls InitializeWrapper, which builds
 * those number maps once, constructs the gateway, sizes the state arrays and subscribes one
 * generic handler per message-channel event. Incoming messages update the shared arrays and the
 * linked input records, and counter increases raise InputTrigger once per step. doConnection seeds
 * counters from the stored records and rebuilds the gateway when its status stays bad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public class AnyBusWrapper : IIOUnit
    {
        /// <summary>
        /// Gateway object built by reflection in InitializeWrapper and used only through dynamic;
        /// null until then, and briefly null while doConnection replaces it.
        /// </summary>
        public object AnyBusInstance;

        /// <summary>
        /// State arrays indexed by the numbers in InputDictionary (digital) or
        /// AnalogInputDictionary (analog); each InitializeWrapper call reallocates them, so their
        /// lengths always match NumberOfInputs and NumberOfAnalogInputs at that moment.
        /// </summary>
        private int[] inputCountValues;
        private bool[] inputStatus;
        private string[] analogInputValue;
        private DateTime[] inputUpLastEvent;
        private DateTime[] inputDownLastEvent;

        public IEnvironment _environment;
        /// <summary>
        /// Setting record chosen by testConnection; the IOInterfaceID property reads and writes
        /// through it.
        /// </summary>
        private dynamic IOInterfaceSetting;

        public bool DefinedInputtypes
        {
            get { return false; }
        }

        public Guid[] InputTypes
        {
            get { return new Guid[0]; }
        }

        public string[] AnalogInputNames
        {
            get
            {
                // Each slot holds "<EventArgs type name> <property name>"; because
                // InitializeWrapper hands out analog numbers consecutively from zero, every slot
                // from 0 to NumberOfAnalogInputs-1 gets filled.
                string[] names = new string[NumberOfAnalogInputs];
                foreach (KeyValuePair<Type, Dictionary<PropertyInfo, int>> eventType in AnalogInputDictionary)
                {
                    foreach (KeyValuePair<PropertyInfo, int> property in eventType.Value)
                        names[property.Value] = eventType.Key.Name + " " + property.Key.Name;
                }
                return names;
            }
        }

        /// <summary>
        /// Address text of the gateway, set by testConnection from the setting value and later
        /// passed to IPAddress.Parse, so it must be a literal IP address.
        /// </summary>
        public string port = "";
        /// <summary>
        /// Time of the last doConnection call that did not rebuild the gateway; the two-minute
        /// reinitialization test measures from here.
        /// </summary>
        private DateTime SucessfulStatus = RSDateTime.Now;
        /// <summary>
        /// Reset to false by every InitializeWrapper; digital message handling is skipped until
        /// InitializeCounterInputs sets it, so counts arriving before seeding neither raise
        /// triggers nor overwrite stored counters.
        /// </summary>
        private bool isInitialized = false;
        private Type anyBusGateWayClass = typeof(Anybus.Ixrano_Line.Ixrano_LineGateway);
        /// <summary>
        /// Maps each EventArgs type to its digital properties and their global input numbers;
        /// filled only while empty, so numbering stays the same across gateway rebuilds.
        /// </summary>
        private Dictionary<Type, Dictionary<PropertyInfo, int>> InputDictionary = new Dictionary<Type, Dictionary<PropertyInfo, int>>();
        private Dictionary<Type, Dictionary<PropertyInfo, int>> AnalogInputDictionary = new Dictionary<Type, Dictionary<PropertyInfo, int>>();
        /// <summary>
        /// Message time and count are updated by every handled message and only reported in
        /// doConnection's log line.
        /// </summary>
        private DateTime lastEvent = DateTime.Now;
        private long numberOfMessages = 0;

        public AnyBusWrapper()
        {
            _environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
        }

        public virtual bool DisableInputStatusRead
        {
            get { return false; }
        }

        public bool[] GetCurrentInputStatus()
        {
            // Returns the same array the message handler writes into, so callers see later
            // updates; it is null before InitializeWrapper runs.
            return inputStatus;
        }

        public string GetPortName()
        {
            return port;
        }

        public long IOInterfaceID
        {
            get { return getIOInterfaceID(); }
            set { setIOInterfaceID(value); }
        }

        public dynamic IOInterfaceInstance { get; set; }

        public string[] InputNames
        {
            get
            {
                string[] names = new string[NumberOfInputs];
                foreach (KeyValuePair<Type, Dictionary<PropertyInfo, int>> eventType in InputDictionary)
                {
                    foreach (KeyValuePair<PropertyInfo, int> property in eventType.Value)
                        names[property.Value] = eventType.Key.Name + " " + property.Key.Name;
                }
                return names;
            }
        }

        public event IOInterfaceInputTriggerEvent InputTrigger;
        public event IOInterfaceInputStatusEvent StatusTrigger;

        public int NumberOfAnalogInputs
        {
            get
            {
                int count = 0;
                // Counts properties over all groups, which after InitializeWrapper equals the next
                // unused analog number.
                foreach (Dictionary<PropertyInfo, int> properties in AnalogInputDictionary.Values)
                {
                    foreach (PropertyInfo property in properties.Keys)
                        count++;
                }
                return count;
            }
        }

        public int NumberOfInputs
        {
            get
            {
                int count = 0;
                foreach (Dictionary<PropertyInfo, int> properties in InputDictionary.Values)
                {
                    foreach (PropertyInfo property in properties.Keys)
                        count++;
                }
                return count;
            }
        }

        public int NumberOfOutputs
        {
            get { return 0; }
        }

        public string[] OutputNames
        {
            get { return new string[0]; }
        }

        public string ReadAnalogValue(int analogInputNumber)
        {
            // Returns the last value received for that analog number as text; a slot stays null
            // until a message carrying that property arrives.
            return analogInputValue[analogInputNumber];
        }

        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds)
        {
        }

        public void SetOutput(int outputNumber, bool newState, bool pulse, string AnalogValue)
        {
        }

        public string UnitModel
        {
            get { return anyBusGateWayClass.Name + " Anybus interface"; }
            set { }
        }

        public bool AllowDispose
        {
            get { return false; }
        }

        public IIOUnit clone()
        {
            // Hands back this same instance, so a clone shares the gateway and all state arrays.
            return this;
        }

        [HandleProcessCorruptedStateExceptions]
        public bool doConnection()
        {
            // On the first call after each initialization this copies stored UpEventsCounter
            // values into inputCountValues, so later gateway counts are compared against the
            // persisted totals.
            InitializeCounterInputs();
            if (AnyBusInstance == null)
                InitializeWrapper();

            // Blocks the caller for ten seconds on every call before the gateway status is read.
            Thread.Sleep(10000);

            _environment.Log.Information("AnyBus wrapper. Current state = " + ((dynamic)AnyBusInstance).GatewayStatus.ToString() + ", NumberOfMessages = " + numberOfMessages.ToString() + ", Last recieved message = " + lastEvent.ToString());

            // SucessfulStatus is refreshed by every call that does not rebuild, whatever the
            // status, so the test measures time since the previous such call: a check at 10:00
            // then one at 10:03 with status 0 or 4 rebuilds, while one at 10:01 returns true.
            // After a rebuild the timestamp stays old, so the next call tests the status again at
            // once.
            bool statusExpired = (RSDateTime.Now - SucessfulStatus).TotalMinutes > 2;
            if (statusExpired && (((dynamic)AnyBusInstance).GatewayStatus == (GatewayStatus)0 || ((dynamic)AnyBusInstance).GatewayStatus == (GatewayStatus)4))
            {
                _environment.Log.Warning("AnyBus wrapper in faulty state. Reinitializing. Current state = " + ((dynamic)AnyBusInstance).GatewayStatus.ToString());
                // The field is cleared before the old gateway is disposed, and the new one is
                // built immediately; the call reports false for this round, and the rebuild resets
                // isInitialized so the next call reseeds counters.
                dynamic oldInstance = AnyBusInstance;
                AnyBusInstance = null;
                oldInstance.Dispose();
                InitializeWrapper();
                return false;
            }

            SucessfulStatus = RSDateTime.Now;
            return true;
        }

        private void InitializeCounterInputs()
        {
            try
            {
                // This runs once after each gateway initialization. After that, counts come only
                // from gateway messages.
                if (!isInitialized && IOInterfaceInstance != null)
                {
                    // Input records are matched by IdNumber equal to the input number; numbers
                    // without a record keep their previous count. Any exception is swallowed and
                    // leaves isInitialized false, so seeding is retried on the next doConnection.
                    for (int i = 0; i < NumberOfInputs; i++)
                    {
                        dynamic input = ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).FirstOrDefault<dynamic>(x => x.IdNumber == i);
                        if (input != null)
                            inputCountValues[i] = input.UpEventsCounter;
                    }
                    isInitialized = true;
                }
            }
            catch
            {
            }
        }

        public long getIOInterfaceID()
        {
            return IOInterfaceSetting.IOInterfaceID;
        }

        public void setIOInterfaceID(long newID)
        {
            IOInterfaceSetting.IOInterfaceID = newID;
        }

        public Type AnyBusClass()
        {
            return anyBusGateWayClass;
        }

        private Type[] GetTypesInNamespace(Assembly assembly, string nameSpace)
        {
            // Namespace comparison is exact and ordinal, so types in nested namespaces are not
            // included.
            return assembly.GetTypes().Where(t => string.Equals(t.Namespace, nameSpace, StringComparison.Ordinal)).ToArray();
        }

        [HandleProcessCorruptedStateExceptions]
        public void InitializeWrapper()
        {
            _environment.Log.Information("Initializing AnyBus Wrapper", "InitializeWrapper");

            Type gatewayType = anyBusGateWayClass;
            Type[] types = GetTypesInNamespace(gatewayType.Assembly, gatewayType.Namespace);
            // Sorting types and properties by name fixes the numbering: AEventArgs with Count
            // (int) and Name (string) plus BEventArgs with On (bool) gives digital Count=0, On=1
            // and analog Name=0.
            List<Type> eventArgsTypes = types.Where(x => x.Name.EndsWith("EventArgs")).OrderBy(x => x.Name).ToList();

            int inputIndex = 0;
            int analogInputIndex = 0;
            // The maps are built only on the first call; later calls reuse them and only rebuild
            // the gateway and arrays.
            if (InputDictionary.Count == 0)
            {
                foreach (Type eventArgsType in eventArgsTypes)
                {
                    List<PropertyInfo> properties = eventArgsType.GetProperties().OrderBy(x => x.Name).ToList();
                    Dictionary<PropertyInfo, int> inputs = new Dictionary<PropertyInfo, int>();
                    Dictionary<PropertyInfo, int> analogInputs = new Dictionary<PropertyInfo, int>();
                    foreach (PropertyInfo property in properties)
                    {
                        Type propertyType = property.PropertyType;
                        // Only these three types count as digital; long, double, strings, lists
                        // and every other type become analog inputs.
                        if (propertyType == typeof(short) || propertyType == typeof(int) || propertyType == typeof(bool))
                        {
                            inputs.Add(property, inputIndex);
                            inputIndex++;
                        }
                        else
                        {
                            analogInputs.Add(property, analogInputIndex);
                            analogInputIndex++;
                        }
                    }
                    InputDictionary.Add(eventArgsType, inputs);
                    AnalogInputDictionary.Add(eventArgsType, analogInputs);
                }
            }

            // The gateway must expose a constructor taking an IPAddress and two ints, plus public
            // static DefaultConnectionTcpPort and DefaultDataUdpLocalPort fields read with
            // GetValue(null). An unparsable port string throws here, which TryAnyBusConnection
            // treats as a failed attempt.
            ConstructorInfo constructor = gatewayType.GetConstructor(new Type[] { typeof(IPAddress), typeof(int), typeof(int) });
            int tcpPort = (int)gatewayType.GetField("DefaultConnectionTcpPort", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null);
            int udpPort = (int)gatewayType.GetField("DefaultDataUdpLocalPort", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null);
            AnyBusInstance = constructor.Invoke(new object[] { IPAddress.Parse(port), tcpPort, udpPort });

            // The events are taken from the runtime type of the gateway's MessageChannel, because
            // the handler is attached per event by reflection.
            dynamic eventInfos = ((dynamic)AnyBusInstance).MessageChannel.GetType().GetEvents(BindingFlags.Instance | BindingFlags.Public);
            ((dynamic)AnyBusInstance).DataSendInterval = 2;
            ((dynamic)AnyBusInstance).DataReceiveInterval = 2;

            // Reallocating discards previous statuses, counts and analog values; resetting
            // isInitialized makes the next doConnection reseed counts from the stored records.
            inputCountValues = new int[NumberOfInputs];
            inputStatus = new bool[NumberOfInputs];
            inputDownLastEvent = new DateTime[NumberOfInputs];
            inputUpLastEvent = new DateTime[NumberOfInputs];
            analogInputValue = new string[NumberOfAnalogInputs];
            isInitialized = false;

            // Handlers are attached before StartCommunication, so messages sent as soon as
            // communication starts reach MessageChannel_Message.
            HookUpEvents(eventInfos);
            ((dynamic)AnyBusInstance).StartCommunication();

            _environment.Log.Information("Done initializing AnyBus Wrapper", "InitializeWrapper");
        }

        private void HookUpEvents(dynamic eventInfos)
        {
            // For each event, MessageChannel_Message<T> is closed over the event's argument type
            // and added through the event's add accessor; the delegate creation needs the handler
            // type to match (object, T). A failure is logged and the remaining events are still
            // hooked.
            foreach (EventInfo eventInfo in eventInfos)
            {
                try
                {
                    Type eventArgsType = getEventArgsType(eventInfo);
                    MethodInfo handlerMethod = typeof(AnyBusWrapper).GetMethod("MessageChannel_Message", BindingFlags.Instance | BindingFlags.NonPublic);
                    MethodInfo genericHandler = handlerMethod.MakeGenericMethod(eventArgsType);
                    Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, genericHandler);
                    MethodInfo addMethod = eventInfo.GetAddMethod();
                    addMethod.Invoke((object)((dynamic)AnyBusInstance).MessageChannel, new object[] { handler });
                }
                catch (Exception ex)
                {
                    _environment.Log.UnhandledException(ex, "HookUpEvents");
                }
            }
        }

        /// <summary>
        /// Finds the message's property groups by typeof(T); types with no entry are skipped.
        /// Digital properties are handled only after counter seeding, analog ones always, and each
        /// property has its own try block, so one bad value does not stop the others.
        /// </summary>
        private void MessageChannel_Message<T>(object sender, T e)
        {
            lastEvent = RSDateTime.Now;
            numberOfMessages++;

            Dictionary<PropertyInfo, int> inputs = new Dictionary<PropertyInfo, int>();
            Dictionary<PropertyInfo, int> analogInputs = new Dictionary<PropertyInfo, int>();
            bool hasInputs = InputDictionary.TryGetValue(typeof(T), out inputs);
            bool hasAnalogInputs = AnalogInputDictionary.TryGetValue(typeof(T), out analogInputs);

            if (isInitialized && hasInputs)
            {
                foreach (KeyValuePair<PropertyInfo, int> property in inputs)
                {
                    if (property.Key.PropertyType == typeof(bool))
                    {
                        try
                        {
                            // A change of a bool input stamps LastUpEvent when the new status
                            // differs from Inverted and LastDownEvent otherwise: Inverted false
                            // with status true is an up event, Inverted true with status true is a
                            // down event. No trigger is raised for bool inputs, and the status is
                            // stored even when unchanged.
                            bool newStatus = bool.Parse(property.Key.GetValue(e).ToString());
                            if (inputStatus[property.Value] != newStatus)
                            {
                                try
                                {
                                    dynamic input = ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).FirstOrDefault((IRSProxyItem x) => ((dynamic)x).IdNumber == property.Value);
                                    if (input != null)
                                    {
                                        if (input.Inverted != newStatus)
                                            input.LastUpEvent = RSDateTime.Now;
                                        else
                                            input.LastDownEvent = RSDateTime.Now;
                                    }
                                }
                                catch
                                {
                                }
                                Console.WriteLine("Status changed to " + newStatus.ToString() + " " + property.Key.Name + " on " + e.ToString());
                            }
                            inputStatus[property.Value] = newStatus;
                        }
                        catch (Exception ex)
                        {
                            _environment.Log.UnhandledException(ex, "MessageChannel_Message");
                        }
                    }
                    else
                    {
                        try
                        {
                            // short and int properties are read as counters; the difference from
                            // the stored count drives how many triggers fire below.
                            int newCount = int.Parse(property.Key.GetValue(e).ToString());
                            if (inputCountValues[property.Value] != newCount)
                            {
                                int difference = newCount - inputCountValues[property.Value];
                                dynamic input = ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).FirstOrDefault<dynamic>(x => x.IdNumber == property.Value);
                                if (input != null)
                                    input.UpEventsCounter = newCount;

                                // A trigger is raised for each step the counter grows. Going from
                                // 5 to 6 raises one trigger and 5 to 8 raises three, while any
                                // decrease only updates the stored count. In all cases the stored
                                // UpEventsCounter follows the gateway value.
                                if (difference > 0)
                                {
                                    for (int j = 0; j < difference; j++)
                                    {
                                        IOInterfaceInputTriggerEventArgs args = new IOInterfaceInputTriggerEventArgs();
                                        args.InputNumber = property.Value;
                                        args.Data = true;
                                        args.InputType = IOInterfaceSignalInputTypes.DigitalInput;
                                        args.IOInterfaceID = IOInterfaceID;
                                        args.timeStamp = DateTime.Now;
                                        if (InputTrigger != null)
                                            InputTrigger(this, args);
                                    }
                                }
                                Console.WriteLine("Counter changed to " + newCount.ToString() + " " + property.Key.Name + " on " + e.ToString());
                            }
                            // The count is stored whether or not it changed, so the next message
                            // compares against the latest gateway value.
                            inputCountValues[property.Value] = newCount;
                        }
                        catch (Exception ex)
                        {
                            _environment.Log.UnhandledException(ex, "MessageChannel_Message");
                        }
                    }
                }
            }

            if (hasAnalogInputs)
            {
                foreach (KeyValuePair<PropertyInfo, int> property in analogInputs)
                {
                    try
                    {
                        string value = "";
                        // Only a property declared exactly as IList<char> is joined into a string;
                        // every other type is stored via ToString.
                        if (property.Key.PropertyType == typeof(IList<char>))
                            value = new string(((IList<char>)property.Key.GetValue(e)).ToArray());
                        else
                            value = property.Key.GetValue(e).ToString();

                        if (analogInputValue[property.Value] != value)
                            Console.WriteLine("Status changed to " + value + " " + property.Key.Name + " on " + e.ToString());
                        analogInputValue[property.Value] = value;

                        // The analog record is matched by AnalogInputAdress equal to the analog
                        // number as text, so number 2 matches the address "2".
                        dynamic analogInput = ((RSReferenceCollectionBase)IOInterfaceInstance.AnalogInputs).FirstOrDefault<dynamic>(x => x.AnalogInputAdress == property.Value.ToString());
                        if (analogInput != null)
                            analogInput.LastReadValue = value;
                    }
                    catch (Exception ex)
                    {
                        _environment.Log.UnhandledException(ex, "MessageChannel_Message");
                    }
                }
            }
        }

        public Type getEventArgsType(EventInfo eventType)
        {
            Type handlerType = eventType.EventHandlerType;
            MethodInfo invokeMethod = handlerType.GetMethod("Invoke");
            ParameterInfo[] parameters = invokeMethod.GetParameters();
            // Takes the second parameter of the handler delegate's Invoke, so the event must use a
            // (sender, args) signature.
            return parameters[1].ParameterType;
        }

        [HandleProcessCorruptedStateExceptions]
        public IIOUnit testConnection(string[] TakenPorts)
        {
            List<dynamic> settings = new List<dynamic>();
            // Only settings whose setting type has this fixed ID are treated as gateway addresses.
            settings.AddRange(IOInterfaceClientRunner.IOInterfaceSettings.Where((IRSProxyItem x) => ((dynamic)x).IOInterfaceSettingType.ID == new Guid("2836a1e9-764d-4cae-842f-f4d9cfb0985e")));

            List<Type> anyBusUnits = GetAvailableAnyBusUnits();
            // Settings whose Value appears in TakenPorts are skipped; the first one for which
            // initialization succeeds is stored as IOInterfaceSetting and this instance is
            // returned, and null is returned when none succeed.
            for (int i = 0; i < settings.Count; i++)
            {
                bool taken = false;
                foreach (string takenPort in TakenPorts)
                {
                    if (settings[i].Value == takenPort)
                        taken = true;
                }

                if (!taken)
                {
                    port = settings[i].Value;
                    string currentPort = port;
                    foreach (Type anyBusUnit in anyBusUnits)
                    {
                        if (TryAnyBusConnection(anyBusUnit, currentPort))
                        {
                            IOInterfaceSetting = settings[i];
                            return this;
                        }
                    }
                }
            }
            return null;
        }

        [HandleProcessCorruptedStateExceptions]
        private bool TryAnyBusConnection(Type anyBusUnit, string currentPort)
        {
            try
            {
                // Success means InitializeWrapper finished without throwing; any exception,
                // including corrupted-state exceptions that the attribute lets .NET Framework
                // catch here, yields false.
                InitializeWrapper();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private List<Type> GetAvailableAnyBusUnits()
        {
            List<Type> units = new List<Type>();
            units.Add(typeof(Anybus.Ixrano_Line.Ixrano_LineGateway));
            return units;
        }

        public void Dispose()
        {
        }

        public bool IsDisposable
        {
            get { return true; }
        }

        public virtual bool OnlyDirectStatus
        {
            get { return false; }
        }
    }
}
