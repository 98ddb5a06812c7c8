/*
 * Turns an MQTT input-status payload into input events for this unit. The JSON is parsed, the
 * input index is checked against the inputStatus array, and the time is built from epoch and
 * milliseconds before ExecuteInputEvent takes over. That method updates the shared inputStatus
 * array, raises InputTrigger and/or StatusTrigger depending on the event count, and records the
 * message time. CreateMQTTDataTag separately finds or creates a model item for a topic.
 */
namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Utils.JSON;
    using Library.MQTT;
    using Module.IOInterface.Code;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class RSIoT : IIOUnit
    {
        private dynamic CreateMQTTDataTag(string topic)
        {
            // Looks for an existing item of this model type with a matching Topic, so repeated
            // calls reuse one item per topic.
            dynamic mqttDataTag = ((IEnumerable<dynamic>)Environment.Model.GetItems(new Guid("47320308-7129-4614-909a-2299411ed8b1"), true)).Where(x => x.Topic == topic).FirstOrDefault();

            if (mqttDataTag == null)
            {
                // A new item is created and saved only when no match exists, so the next lookup
                // finds it.
                mqttDataTag = Environment.Model.CreateNew(new Guid("47320308-7129-4614-909a-2299411ed8b1"));
                mqttDataTag.Topic = topic;
                Environment.Model.Save(mqttDataTag);
            }
            return mqttDataTag;
        }

        private void ExecuteInputStatusMessage(MQTTMessage message)
        {
            MQTTEventMessage parsedMessage = JsonService.ParseTo<MQTTEventMessage>(message.Payload);

            // Out-of-range indexes are dropped without logging, which keeps the array writes in
            // ExecuteInputEvent in bounds.
            if (parsedMessage.inputID >= 0 && parsedMessage.inputID < inputStatus.Length)
            {
                try
                {
                    bool flank = parsedMessage.flank == 1;
                    int inputID = parsedMessage.inputID;
                    DateTime timestamp = FromUnixTime(parsedMessage.epoch, parsedMessage.milli);
                    // An amount of 0 counts as a single event: amount 0 gives 1, amount 5 gives 5.
                    long numberOfEvents = parsedMessage.amount == 0 ? 1 : parsedMessage.amount;
                    long duration = parsedMessage.duration;

                    // The last timestamp is the start plus the duration in milliseconds; for
                    // example, duration 250 lands 250 ms after the start.
                    ExecuteInputEvent(flank, inputID, timestamp, numberOfEvents, timestamp.AddMilliseconds(duration));
                }
                catch (Exception ex)
                {
                    log.UnhandledException(ex, nameof(ExecuteInputStatusMessage));
                }
            }
        }

        private void ExecuteInputEvent(bool flank, int inputID, DateTime timestamp, long numberOfEvents, DateTime lastTimeStamp)
        {
            if (numberOfEvents > 0)
            {
                inputStatus[inputID] = flank;

                IOInterfaceInputTriggerEventArgs eventArgs = new IOInterfaceInputTriggerEventArgs();
                eventArgs.InputNumber = inputID;
                eventArgs.Data = flank;
                eventArgs.InputType = IOInterfaceSignalInputTypes.DigitalInput;
                eventArgs.IOInterfaceID = IOInterfaceID;
                eventArgs.NumberOfEvents = numberOfEvents;
                eventArgs.timeStamp = timestamp;
                eventArgs.LastTimeStamp = lastTimeStamp;

                InputTrigger(this, eventArgs);
            }

            // One event raises both triggers, several events raise only InputTrigger, and zero or
            // negative counts raise only StatusTrigger.
            if (numberOfEvents <= 1)
            {
                IOInterfaceInputStatusEventArgs statusEventArgs = new IOInterfaceInputStatusEventArgs();
                inputStatus[inputID] = flank;
                statusEventArgs.InputStatus = inputStatus;
                statusEventArgs.IOInterfaceID = IOInterfaceID;
                statusEventArgs.timeStamp = timestamp;
                StatusTrigger(this, statusEventArgs);
            }

            // Stores the event's own timestamp from the payload, not the local time of receipt.
            lastMessageRecieved = timestamp;

            DebugDataUpdate(inputID, flank, numberOfEvents, lastTimeStamp);
        }
    }
}
