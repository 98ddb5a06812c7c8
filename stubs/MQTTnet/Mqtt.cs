// Stand-in for the MQTTnet 3 library: application messages, their builder, the factory, the
// protocol enums and the received-message arguments that the program uses.
using MQTTnet.Protocol;
using MQTTnet.Server;
using System;
using System.Text;

namespace MQTTnet
{
    public class MqttFactory
    {
        public IMqttServer CreateMqttServer()
        {
            return new MqttServer();
        }
    }

    public class MqttApplicationMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
        /// <summary>Kept with the message only; MQTT 3.1.1 packets carry no content type.</summary>
        public string ContentType { get; set; }
        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        readonly MqttApplicationMessage message = new MqttApplicationMessage { Payload = new byte[0] };

        public MqttApplicationMessageBuilder WithTopic(string topic)
        {
            message.Topic = topic;
            return this;
        }

        public MqttApplicationMessageBuilder WithPayload(byte[] payload)
        {
            message.Payload = payload ?? new byte[0];
            return this;
        }

        public MqttApplicationMessageBuilder WithPayload(string payload)
        {
            return WithPayload(payload == null ? null : Encoding.UTF8.GetBytes(payload));
        }

        public MqttApplicationMessageBuilder WithContentType(string contentType)
        {
            message.ContentType = contentType;
            return this;
        }

        public MqttApplicationMessageBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel level)
        {
            message.QualityOfServiceLevel = level;
            return this;
        }

        public MqttApplicationMessage Build()
        {
            if (string.IsNullOrEmpty(message.Topic))
            {
                // An empty or missing topic throws InvalidOperationException in this stub, unlike
                // MQTTnet 3, whose builder throws MqttProtocolViolationException.
                throw new InvalidOperationException("An MQTT application message needs a topic.");
            }
            return new MqttApplicationMessage { Topic = message.Topic, Payload = message.Payload, ContentType = message.ContentType, QualityOfServiceLevel = message.QualityOfServiceLevel };
        }
    }
}

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel
    {
        AtMostOnce = 0,
        AtLeastOnce = 1,
        ExactlyOnce = 2
    }

    /// <summary>Answer of a connection validator; the broker sends it as an MQTT 3.1.1 CONNACK return code.</summary>
    public enum MqttConnectReasonCode
    {
        Success = 0,
        BadUserNameOrPassword = 134
    }
}

namespace MQTTnet.Client.Receiving
{
    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessageReceivedEventArgs(string clientId, MqttApplicationMessage applicationMessage)
        {
            ClientId = clientId;
            ApplicationMessage = applicationMessage;
        }

        /// <summary>Id of the client that published the message.</summary>
        public string ClientId { get; }
        public MqttApplicationMessage ApplicationMessage { get; }
    }
}
