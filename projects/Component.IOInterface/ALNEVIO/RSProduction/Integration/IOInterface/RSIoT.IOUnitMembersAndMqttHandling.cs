/*
 * Lets an MQTT-connected IO unit act as an IIOUnit: it asks the unit for its settings, claims a
 * free port from known Connect topics, and sends incoming messages to handlers chosen by topic
 * prefix. Incoming messages arrive through the message-added event and pass through
 * HandleMQTTMessage, which marks each processed message as handled. Event packages become
 * per-input events, are skipped when their id repeats, and are acknowledged every time. Input
 * settings are sent per input: for all inputs, for energy inputs only, or for all other inputs.
 */
using System;
using System.Linq.Expressions;
using System.Net.Sockets;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.MQTT;
using ALNEVIO.RSProduction.Utils.JSON;
using DataRepositoryShared;
using Module.IOInterface.Code;
using System.IO.Ports;
using System.Linq;


using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : IIOUnit
    {
        private void GetSettingsFromRSIot()
        {
            // Only Topic and MessageCreated are set, so the request is carried by the topic alone,
            // with no payload.
            MQTTMessage message = new MQTTMessage()
            {
                Topic = GetCurrentSettingsTopic,
                MessageCreated = RSDateTime.Now
            };
            MQTTManager.Current.AddMessage(message);
        }

        public bool[] GetCurrentInputStatus()
        {
            return inputStatus;
        }

        public long getIOInterfaceID()
        {
            return ioInterfaceID;
        }

        public string GetPortName()
        {
            return currentPort;
        }

        public string ReadAnalogValue(int analogInputNumber)
        {
            return "";
        }

        public void SetInputFilterTime(int inputNumber, long timeInMilliSeconds)
        {
            
        }

        public void setIOInterfaceID(long newID)
        {
            ioInterfaceID = newID;
            // The first RSIOInterface entity whose IdNumber equals newID takes the current port as
            // its string key and is saved; members are resolved at runtime because the item is
            // dynamic.
            dynamic ioInterfaceProxy = Environment.Model.GetItems(RSEntityTypes.RSIOInterface, true).FirstOrDefault(x => ((dynamic)x).IdNumber == newID);
            ioInterfaceProxy.IOInterfaceStringKey = currentPort;
            Environment.Model.Save(ioInterfaceProxy);
        }

        public void SetOutput(int outputNumber, bool newState, bool pulse, string analogValue)
        {

        }

        public IIOUnit testConnection(string[] takenPorts)
        {
            // Port names are the fourth segment of topics shaped like
            // jaldavia/rsiot/<x>/<port>/...Connect; the first one not in takenPorts is claimed.
            var matchedPort = MQTTManager.Current.KnownTopics.GetList().Where(x => x.StartsWith("jaldavia/rsiot/") && x.EndsWith("Connect")).ToList().Select(x => x.Split('/')[3]).Distinct().ToList().FirstOrDefault(x => !takenPorts.Contains(x));
            // Example: with takenPorts {"A"} and known topics jaldavia/rsiot/7/A/Connect and
            // jaldavia/rsiot/7/B/Connect, "B" is matched.
            if (matchedPort != null)
            {
                currentPort = matchedPort;
                dynamic entity = Environment.Model.GetItems(RSEntityTypes.RSIOInterface, true).FirstOrDefault(x => ((dynamic)x).IOInterfaceStringKey == currentPort);
                // The port may come from a topic of any installation, but only a Connect message
                // for this installation's id produces a result; otherwise null is returned, though
                // currentPort stays set to the matched port.
                var message = MQTTManager.Current.ActiveMessages.GetList().FirstOrDefault(x => x.Topic == "jaldavia/rsiot/" + Environment.InstallationID.ToString() + "/" + currentPort + "/Connect");

                if (message != null)
                {
                    var parsedMessage = JsonService.ParseTo<MQTTConnectMessage>(message.Payload);

                    hardwareVersion = parsedMessage.hardwareVersion;
                    // IOInterfaceID changes only when a stored interface already has this port as
                    // its string key.
                    if (entity != null)
                        IOInterfaceID = entity.IdNumber;

                    return this;
                }

                return null;
            }

            return null;
        }

        private void MQTTMessageManager_MqttMessageAddedTrigger(object sender, MqttMessageAddedEventArgs e)
        {
            HandleMQTTMessage(e.Message);
        }

        private void HandleMQTTMessage(MQTTMessage message)
        {
            try
            {
                // Messages are processed only if they are under the base topic, not yet handled
                // and flagged as external. The branches below are tried in order, and the first
                // matching prefix wins.
                if (message.Topic.StartsWith(MqttTopicBase) && !message.Handled && message.ExternalMessage)
                {
                    if (message.Topic.StartsWith(StatusTopic))
                    {
                        ExecuteStatusMessage(message);
                    }
                    else if (message.Topic.StartsWith(Input_EventPackageTopic))
                    {
                        ExecuteEventPackageMessage(message);
                    }
                    else if (message.Topic.StartsWith(Input_EventTopic))
                    {
                        ExecuteInputStatusMessage(message);
                    }
                    else if (message.Topic.StartsWith(AccDataSettingsTopic))
                    {
                        ExecuteAccDataSettingsMessage(message);
                    }
                    else if (message.Topic.StartsWith(ConnectTopic))
                    {
                        ExecuteConnectMessage(message);
                    }
                    // A message is marked handled even when no branch matched, but not when a
                    // handler throws, because the exception skips this line.
                    message.Handled = true;
                }
            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, "MQTTRecieveMessage");
            }
        }

        private void ExecuteEventPackageMessage(MQTTMessage message)
        {
            var packageMessage = JsonService.ParseTo<MQTTEventPackageMessage>(message.Payload);

            // A repeated package id skips the events, yet the acknowledgement below is still sent.
            // Example item "3,1,100,250,0,40": input 3 goes high, its timestamp comes from
            // FromUnixTime(100, 250), edge 0 becomes 1, and the end time is the timestamp plus 40
            // ms.
            if (packageMessage.id != lastHandledPackage)
            {
                foreach (var item in packageMessage.events.ToString().Split(';'))
                {
                    if (item != "")
                    {
                        var itemSplit = item.Split(',');
                        // Items with fewer than 4 fields are skipped. With 4 or 5 fields, edge
                        // stays 1 and length stays 0. A parse error throws, so events earlier in
                        // the package have already run, while lastHandledPackage and the
                        // acknowledgement are not reached.
                        if (itemSplit.Length >= 4)
                        {
                            var high = itemSplit[1] == "1" ? true : false;
                            var inputIndex = int.Parse(itemSplit[0]);
                            var timeStamp = FromUnixTime(long.Parse(itemSplit[2]), int.Parse(itemSplit[3]));

                            long edge = 1;
                            long length = 0;

                            if (itemSplit.Length >= 6)
                            {
                                edge = int.Parse(itemSplit[4]);
                                length = int.Parse(itemSplit[5]);
                            }

                            ExecuteInputEvent(high, inputIndex, timeStamp, edge != 0 ? edge : 1, timeStamp.AddMilliseconds(length));
                        }
                    }
                }
                lastHandledPackage = packageMessage.id;
            }

            var response = new MQTTMessage()
            {
                Topic = EventPackageResponceTopic,
                MessageCreated = RSDateTime.Now,
                Payload = packageMessage.id.ToString()
            };

            MQTTManager.Current.AddMessage(response);
        }

        private void SendSettings()
        {
            // Sends settings for every input, which is the union of the two filtered methods
            // below.
            var inputs = IOInterfaceInstance.Inputs;
            foreach (var item in inputs)
                SetInputSettings(item);
        }

        private void SendEnergyInputSettings()
        {
            // Sends only energy inputs; SendInputSettings below sends all the other inputs.
            foreach (var item in ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).Where(x => x.EntityTypeID == RSEntityTypes.RSIOInterfaceEnergyInput))
                SetInputSettings(item);
        }

        private void SendInputSettings()
        {
            foreach (var item in ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).Where(x => x.EntityTypeID != RSEntityTypes.RSIOInterfaceEnergyInput))
                SetInputSettings(item);
        }
    }
}
