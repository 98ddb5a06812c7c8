// Stand-in for the MQTTnet 3 library: one client connection of the broker, speaking the MQTT 3.1.1
// wire protocol (CONNECT/CONNACK, PUBLISH with QoS 0-2 and its acknowledgements,
// SUBSCRIBE/SUBACK, UNSUBSCRIBE/UNSUBACK, PINGREQ/PINGRESP, DISCONNECT).
using MQTTnet.Protocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MQTTnet.Server
{
    internal class MqttClientSession
    {
        const int Connect = 1, ConnAck = 2, Publish = 3, PubAck = 4, PubRec = 5, PubRel = 6, PubComp = 7,
            Subscribe = 8, SubAck = 9, Unsubscribe = 10, UnsubAck = 11, PingReq = 12, PingResp = 13, Disconnect = 14;

        readonly MqttServer server;
        readonly TcpClient client;
        readonly Stream stream;
        readonly object writeLock = new object();
        /// <summary>
        /// Subscriptions live only in this connection object, and the clean-session flag is used
        /// only to accept an empty client id. A reconnecting client therefore always starts with no
        /// subscriptions in this stub, unlike the MQTTnet broker, which can keep a client's session
        /// across connections.
        /// </summary>
        readonly Dictionary<string, MqttQualityOfServiceLevel> subscriptions = new Dictionary<string, MqttQualityOfServiceLevel>();
        ushort lastPacketId;

        public MqttClientSession(MqttServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            stream = client.GetStream();
        }

        public string ClientId { get; private set; }

        public void Run()
        {
            try
            {
                if (!ReadPacket(out int header, out var body) || header >> 4 != Connect || !Accept(new PacketReader(body)))
                {
                    return;
                }
                while (ReadPacket(out header, out body) && Handle(header, new PacketReader(body)))
                {
                }
            }
            catch (Exception)
            {
                // A broken connection, a keep-alive timeout or a malformed packet ends the session.
            }
            finally
            {
                server.Unregister(this);
                Close();
            }
        }

        public void Close()
        {
            client.Close();
        }

        bool Accept(PacketReader packet)
        {
            packet.String(); // protocol name: "MQTT" (3.1.1) or "MQIsdp" (3.1)
            int level = packet.Byte();
            int flags = packet.Byte();
            int keepAlive = packet.UInt16();
            var clientId = packet.String();
            // In this stub the will topic and message are read only to skip past them and are
            // never published. The MQTTnet broker instead sends the will message when a client
            // drops without a DISCONNECT.
            if ((flags & 0x04) != 0)
            {
                packet.String(); // will topic
                packet.Binary(); // will message
            }
            var username = (flags & 0x80) != 0 ? packet.String() : null;
            var password = (flags & 0x40) != 0 ? Encoding.UTF8.GetString(packet.Binary()) : null;

            int returnCode;
            if (level != 3 && level != 4)
            {
                returnCode = 1; // unacceptable protocol version
            }
            else if (clientId.Length == 0 && (flags & 0x02) == 0)
            {
                returnCode = 2; // identifier rejected: an empty id needs a clean session
            }
            else
            {
                ClientId = clientId.Length == 0 ? Guid.NewGuid().ToString("N") : clientId;
                var context = new MqttConnectionValidatorContext(ClientId, username, password);
                server.Options.ConnectionValidator?.Invoke(context);
                returnCode = context.ReasonCode == MqttConnectReasonCode.Success ? 0
                    : context.ReasonCode == MqttConnectReasonCode.BadUserNameOrPassword ? 4 : 5;
            }

            Send(ConnAck << 4, new byte[] { 0, (byte)returnCode });
            if (returnCode != 0)
            {
                return false;
            }
            client.ReceiveTimeout = keepAlive * 1500; // one and a half keep-alive periods; 0 waits forever
            server.Register(this);
            return true;
        }

        bool Handle(int header, PacketReader packet)
        {
            switch (header >> 4)
            {
                case Publish:
                    var qos = (MqttQualityOfServiceLevel)((header >> 1) & 3);
                    var topic = packet.String();
                    if (qos != MqttQualityOfServiceLevel.AtMostOnce)
                    {
                        var id = packet.UInt16();
                        Send(qos == MqttQualityOfServiceLevel.AtLeastOnce ? PubAck << 4 : PubRec << 4, Id(id));
                    }
                    if (topic.Length == 0 || topic.IndexOfAny(new[] { '+', '#' }) >= 0)
                    {
                        return false;
                    }
                    // The retain flag in bit 0 of the header is never read here, so no message is
                    // kept for later subscribers. The MQTTnet broker stores retained messages and
                    // hands them to clients that subscribe afterwards.
                    server.ProcessClientMessage(ClientId, new MqttApplicationMessage { Topic = topic, Payload = packet.Rest(), QualityOfServiceLevel = qos });
                    return true;
                case PubRel:
                    Send(PubComp << 4, Id(packet.UInt16()));
                    return true;
                case PubRec: // the client got a QoS 2 message from us
                    Send((PubRel << 4) | 0x02, Id(packet.UInt16()));
                    return true;
                case PubAck:
                case PubComp:
                    return true;
                case Subscribe:
                    var subscribeId = packet.UInt16();
                    var codes = new List<byte>();
                    while (!packet.End)
                    {
                        var filter = packet.String();
                        var requested = (MqttQualityOfServiceLevel)Math.Min(packet.Byte() & 3, 2);
                        if (!MqttServer.IsValidFilter(filter))
                        {
                            codes.Add(0x80);
                            continue;
                        }
                        lock (subscriptions)
                        {
                            subscriptions[filter] = requested;
                        }
                        codes.Add((byte)requested);
                    }
                    codes.InsertRange(0, Id(subscribeId));
                    Send(SubAck << 4, codes.ToArray());
                    return true;
                case Unsubscribe:
                    var unsubscribeId = packet.UInt16();
                    while (!packet.End)
                    {
                        var filter = packet.String();
                        lock (subscriptions)
                        {
                            subscriptions.Remove(filter);
                        }
                    }
                    Send(UnsubAck << 4, Id(unsubscribeId));
                    return true;
                case PingReq:
                    Send(PingResp << 4, new byte[0]);
                    return true;
                default: // DISCONNECT, or a packet a client must not send
                    return false;
            }
        }

        /// <summary>Sends the message if one of this client's filters matches, at the lower of the two QoS levels.</summary>
        public void Deliver(MqttApplicationMessage message)
        {
            int qos = -1;
            lock (subscriptions)
            {
                foreach (var subscription in subscriptions)
                {
                    if (MqttServer.TopicMatches(subscription.Key, message.Topic))
                    {
                        qos = Math.Max(qos, Math.Min((int)subscription.Value, (int)message.QualityOfServiceLevel));
                    }
                }
            }
            if (qos < 0)
            {
                return;
            }
            var body = new List<byte>(Str(message.Topic));
            if (qos > 0)
            {
                lock (writeLock)
                {
                    lastPacketId = (ushort)(lastPacketId == ushort.MaxValue ? 1 : lastPacketId + 1);
                    body.AddRange(Id(lastPacketId));
                }
            }
            body.AddRange(message.Payload ?? new byte[0]);
            try
            {
                Send((Publish << 4) | (qos << 1), body.ToArray());
            }
            catch (Exception)
            {
                Close(); // the reading thread sees the closed connection and ends the session
            }
        }

        void Send(int header, byte[] body)
        {
            var packet = new List<byte> { (byte)header };
            var length = body.Length;
            do
            {
                var digit = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.AddRange(body);
            lock (writeLock)
            {
                stream.Write(packet.ToArray(), 0, packet.Count);
            }
        }

        bool ReadPacket(out int header, out byte[] body)
        {
            body = null;
            header = stream.ReadByte();
            if (header < 0)
            {
                return false;
            }
            int length = 0, shift = 0, digit;
            do
            {
                digit = ReadByte();
                length |= (digit & 0x7F) << shift;
                shift += 7;
                if (shift > 28)
                {
                    throw new InvalidDataException("MQTT remaining length too long.");
                }
            } while ((digit & 0x80) != 0);
            body = new byte[length];
            for (int read = 0; read < length;)
            {
                var n = stream.Read(body, read, length - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return true;
        }

        int ReadByte()
        {
            var value = stream.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException();
            }
            return value;
        }

        static byte[] Id(int id)
        {
            return new[] { (byte)(id >> 8), (byte)id };
        }

        static byte[] Str(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var result = new byte[bytes.Length + 2];
            Id(bytes.Length).CopyTo(result, 0);
            bytes.CopyTo(result, 2);
            return result;
        }

        class PacketReader
        {
            readonly byte[] data;
            int position;

            public PacketReader(byte[] data)
            {
                this.data = data;
            }

            public bool End => position >= data.Length;

            public int Byte()
            {
                if (End)
                {
                    throw new InvalidDataException("MQTT packet too short.");
                }
                return data[position++];
            }

            public int UInt16()
            {
                return (Byte() << 8) | Byte();
            }

            public byte[] Binary()
            {
                var length = UInt16();
                if (position + length > data.Length)
                {
                    throw new InvalidDataException("MQTT packet too short.");
                }
                var result = new byte[length];
                Array.Copy(data, position, result, 0, length);
                position += length;
                return result;
            }

            public string String()
            {
                return Encoding.UTF8.GetString(Binary());
            }

            public byte[] Rest()
            {
                var result = new byte[data.Length - position];
                Array.Copy(data, position, result, 0, result.Length);
                position = data.Length;
                return result;
            }
        }
    }
}
