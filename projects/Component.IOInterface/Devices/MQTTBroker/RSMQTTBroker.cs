/*
 * Presents the shared MQTT manager as a data interface unit. Reads return the newest stored
 * payload for a topic, and writes post a new message under the tag's topic. Subscriptions are kept
 * as per-topic lists of input items. Initialize hooks the manager's message-added event, so each
 * new message is pushed to every item listed under its topic. RefreshSubscription and Disconnect
 * change the map that this handler reads.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared.Syncronization;
using Library.MQTT;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Component.IOInterface.Devices.MQTTBroker
{
    public class RSMQTTBroker : DataInterfaceBase
    {
        public override Guid ServerTypeGuid { get { return DataInterfaceTypes.RSMQTTServer; } }

        public override string UnitModel { get { return "Internal MQTT Broker"; } }

        /// <summary>
        /// Reports only whether a manager instance exists; Connect does nothing beyond setting the
        /// status text.
        /// </summary>
        public override bool Connected { get { return MQTTManager.Current != null; } }


        public override IIOUnit clone()
        {
            var clone = new RSMQTTBroker();
            // The clone attaches its own event handler and starts with an empty subscription map.
            clone.Initialize(CurrentDataInterfaceEntity);
            return clone;
        }

        public override void Connect()
        {
            CurrentDataInterfaceEntity.CurrentStatus = "Connected";
        }

        public override void Initialize(IRSProxyItem dataInterfaceEntity)
        {
            base.Initialize(dataInterfaceEntity);
            // MQTTManager.Current must already be set or this throws; each Initialize call
            // attaches one more handler.
            MQTTManager.Current.MqttMessageAddedTrigger += Current_MqttMessageAddedTrigger;
        }

        /// <summary>
        /// Keyed by the input item's NodeID string, which serves as the topic; RefreshSubscription
        /// keeps each list free of duplicates.
        /// </summary>
        private ThreadsafeGenericDictionary<string, List<DataInterfaceInputItem>> subscriptionInputItems = new ThreadsafeGenericDictionary<string, List<DataInterfaceInputItem>>();

        private void Current_MqttMessageAddedTrigger(object sender, MqttMessageAddedEventArgs e)
        {
            // Messages on topics with no registered items are ignored.
            if (subscriptionInputItems.ContainsKey(e.Message.Topic))
            {
                foreach (var item in subscriptionInputItems.GetItem(e.Message.Topic))
                {
                    item.ReadSuccess(e.Message.Payload);
                }
            }
        }

        public override void Disconnect()
        {
            // Only the map is cleared; items keep their CurrentSubscription value and the event
            // handler stays attached.
            subscriptionInputItems.ClearDictionary();
        }

        public override object ExtractNodeId(object inputEntity)
        {
            return ((dynamic)inputEntity).Adress;
        }


        public override void Read(List<DataInterfaceInputItem> inputs, bool throwError = false)
        {
            foreach (var input in inputs)
            {
                // Subscribed items are skipped because the event handler delivers their values.
                if (!input.IsSubscription)
                {
                    dynamic readValue = Read(input.InputEntity);
                    if (readValue != null)
                    {
                        input.ReadSuccess(readValue);
                    }
                    else if (throwError)
                    {
                        input.ReadError("No value found", "RSMQTTBroker", new NullReferenceException());
                    }
                }
            }
        }

        public override object Read(object input)
        {
            // With two messages on the topic created at t1 and a later t2, the payload from t2 is
            // returned; no match gives null.
            var currentMessage = MQTTManager.Current.ActiveMessages.GetList().Where(x => x.Topic == ((dynamic)input).Adress).OrderByDescending(x => x.MessageCreated).FirstOrDefault();
            if (currentMessage != null)
            {
                return currentMessage.Payload;
            }
            return null;
        }

        public override void RefreshSubscription(DataInterfaceInputItem inputItem, bool remove)
        {
            if (remove)
            {
                if (subscriptionInputItems.ContainsKey(inputItem.NodeID.ToString()))
                {
                    subscriptionInputItems.GetItem(inputItem.NodeID.ToString()).Remove(inputItem);
                }
                // Cleared even when the topic had no list.
                inputItem.CurrentSubscription = null;
            }
            else
            {
                if (!subscriptionInputItems.ContainsKey(inputItem.NodeID.ToString()))
                {

                    subscriptionInputItems.AddItem(inputItem.NodeID.ToString(), new List<DataInterfaceInputItem> { inputItem });
                }
                else if (!subscriptionInputItems.GetItem(inputItem.NodeID.ToString()).Contains(inputItem))
                {
                    subscriptionInputItems.GetItem(inputItem.NodeID.ToString()).Add(inputItem);
                }
                // Records the topic string so the item shows which topic it is subscribed to.
                inputItem.CurrentSubscription = inputItem.NodeID.ToString();
            }
        }

        public override bool VerifySubscription(DataInterfaceInputItem inputItem)
        {
            return subscriptionInputItems.ContainsKey(inputItem.NodeID.ToString()) && subscriptionInputItems.GetItem(inputItem.NodeID.ToString()).Contains(inputItem);
        }

        public override string Write(string newState, IRSProxyItem tag)
        {
            // An unchanged value posts no message and echoes newState back.
            if (((dynamic)tag).CurrentValue == newState)
            {
                return newState;
            }

            var message = new MQTTMessage
            {
                Topic = ((dynamic)tag).Adress,
                MessageCreated = RSDateTime.Now,
                Payload = newState
            };

            MQTTManager.Current.AddMessage(message);
            return message.Payload;
        }
    }
}
