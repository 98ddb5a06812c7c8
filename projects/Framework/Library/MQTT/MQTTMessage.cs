using System;

namespace Library.MQTT
{
    /// <summary>
    /// One MQTT message as the program passes it around: published by a client of the broker
    /// (ExternalMessage) or created by the program itself to be sent to the clients.
    /// </summary>
    public class MQTTMessage
    {
        public string Topic { get; set; }

        public string Payload { get; set; }

        public DateTime MessageCreated { get; set; }

        /// <summary>
        /// True when the message came in from a client of the broker.
        /// </summary>
        public bool ExternalMessage { get; set; }

        /// <summary>
        /// Set by the first receiver that has dealt with the message.
        /// </summary>
        public bool Handled { get; set; }
    }

    public class MqttMessageAddedEventArgs : EventArgs
    {
        public MqttMessageAddedEventArgs(MQTTMessage message)
        {
            Message = message;
        }

        public MQTTMessage Message { get; }
    }
}
