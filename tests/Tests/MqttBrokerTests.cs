/*
 * Starts the MQTT broker component once per test class and talks to it through MqttTestClient, a
 * raw MQTT 3.1.1 client over TCP. The tests check login, delivery, dropping of repeated values,
 * and messages added by the program itself. MqttBrokerFixture picks a free loopback port and
 * initializes the component with that port and a user and password. Each test then opens its own
 * connections with distinct client ids. The class runs in the Environment collection and sets up
 * the shared TestEnvironment.Model mock, whose setups stay on it for later tests.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using Library.MQTT;
using Moq;
using MQTTBroker;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One broker for the whole class, started the way the server starts a component: its default
    /// settings with the port and user filled in, then InitializeComponent.
    /// </summary>
    public class MqttBrokerFixture
    {
        /// <summary>
        /// Credentials written into the component settings; tests connect with them, or with a
        /// wrong password.
        /// </summary>
        public const string User = "plant";
        public const string Password = "s3cret";
        public int Port { get; }

        public MqttBrokerFixture()
        {
            // Binding port 0 lets the operating system choose a free port; the listener is stopped
            // at once so the broker can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // Settings start from the component's defaults and only port, user and password are
            // overwritten; Single throws if a setting name is absent or repeated.
            var component = new MQTTBrokerComponent();
            var settings = component.GetDefaultComponentSettings();
            settings.Single(x => x.SettingName == "MQTTPort").Value = Port.ToString();
            settings.Single(x => x.SettingName == "MQTTUser").Value = User;
            settings.Single(x => x.SettingName == "MQTTPassword").Value = Password;
            component.InitializeComponent(TestEnvironment.System, settings, TestEnvironment.InstallationID);
        }
    }

    /// <summary>
    /// Sharing the Environment collection makes xUnit run these tests one after another with the
    /// other classes in it, which all use TestEnvironment.
    /// </summary>
    [Collection("Environment")]
    public class MqttBrokerTests : IClassFixture<MqttBrokerFixture>
    {
        readonly MqttBrokerFixture broker;

        public MqttBrokerTests(MqttBrokerFixture broker)
        {
            this.broker = broker;
        }

        [Fact]
        public void ConfiguredUserPublishesAndSubscriberReceives()
        {
            using (var subscriber = MqttTestClient.Connect(broker.Port, "sub1", MqttBrokerFixture.User, MqttBrokerFixture.Password, out int subscriberCode))
            using (var publisher = MqttTestClient.Connect(broker.Port, "pub1", MqttBrokerFixture.User, MqttBrokerFixture.Password, out int publisherCode))
            {
                // A CONNACK return code of 0 means the broker accepted the connection.
                Assert.Equal(0, subscriberCode);
                Assert.Equal(0, publisherCode);
                // Subscribe waits for the SUBACK, so the subscription is in place before the
                // publish goes out.
                subscriber.Subscribe("plant/line1/count");

                publisher.Publish("plant/line1/count", "42");

                Assert.Equal(("plant/line1/count", "42"), subscriber.Receive());
                // The broker also keeps the message in MQTTManager's active messages, marked as
                // external because a client sent it.
                var stored = MQTTManager.Current.ActiveMessages.GetList().Single(x => x.Topic == "plant/line1/count");
                Assert.True(stored.ExternalMessage);
                Assert.Equal("42", stored.Payload);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (MqttTestClient.Connect(broker.Port, "intruder", MqttBrokerFixture.User, "wrong", out int code))
            {
                Assert.Equal(4, code); // bad user name or password
            }
        }

        [Fact]
        public void SameValueAgainWithinTheIntervalIsDropped()
        {
            using (var subscriber = MqttTestClient.Connect(broker.Port, "sub2", MqttBrokerFixture.User, MqttBrokerFixture.Password, out _))
            using (var publisher = MqttTestClient.Connect(broker.Port, "pub2", MqttBrokerFixture.User, MqttBrokerFixture.Password, out _))
            {
                subscriber.Subscribe("plant/line2/state");

                // The second identical 1 is not delivered; receiving 2 next shows that only the
                // repeat was dropped, not the later value.
                publisher.Publish("plant/line2/state", "1");
                publisher.Publish("plant/line2/state", "1");
                publisher.Publish("plant/line2/state", "2");

                Assert.Equal(("plant/line2/state", "1"), subscriber.Receive());
                Assert.Equal(("plant/line2/state", "2"), subscriber.Receive());
            }
        }

        /// <summary>
        /// Model items the mocked model returns: a tag with topic, value and update time, and
        /// system settings whose MQTT settings report SyncMessagesInModel as true.
        /// </summary>
        public class Tag : RSProxyItem { public string Topic { get; set; } public DateTime LastUpdated { get; set; } public string Value { get; set; } }
        public class SystemSettings : RSProxyItem { public object MQTTSettings { get; } = new MqttSettings(); }
        public class MqttSettings { public bool SyncMessagesInModel => true; }

        [Fact]
        public void MessageAddedByTheProgramGoesToSubscribersAndIsFiledUnderItsTopicTag()
        {
            // an installation whose settings keep the messages in the model, and no tag yet
            TestEnvironment.Model.Setup(m => m.GetItems(RSEntityTypes.MQTTDataTag, true)).Returns(new List<IRSProxyItem>());
            TestEnvironment.Model.Setup(m => m.CreateNew(RSEntityTypes.MQTTDataTag)).Returns(() => new Tag());
            TestEnvironment.Model.Setup(m => m.GetItem(RSInstances.RSSystemSettingsInstanceID)).Returns(new SystemSettings());
            // Called after the setups above, so their return values are in place when it runs.
            ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Initialize();
            using (var subscriber = MqttTestClient.Connect(broker.Port, "device", MqttBrokerFixture.User, MqttBrokerFixture.Password, out _))
            {
                subscriber.Subscribe("plant/device/command");

                var message = new MQTTMessage { Topic = "plant/device/command", Payload = "{\"command\": \"restart\"}", MessageCreated = DateTime.Now };
                // A message added through MQTTManager must reach the subscriber, be marked
                // Handled, and be saved as a new tag carrying its topic and payload.
                MQTTManager.Current.AddMessage(message);

                Assert.Equal(("plant/device/command", "{\"command\": \"restart\"}"), subscriber.Receive());
                Assert.True(message.Handled);
                TestEnvironment.Model.Verify(m => m.Save(It.Is<IRSProxyItem>(t => t is Tag && ((Tag)t).Topic == message.Topic && ((Tag)t).Value == message.Payload)));
            }
        }
    }

    /// <summary>
    /// A minimal MQTT 3.1.1 client over TCP: connect, subscribe and publish with QoS 0.
    /// </summary>
    sealed class MqttTestClient : IDisposable
    {
        readonly TcpClient tcp;
        readonly NetworkStream stream;

        /// <summary>
        /// A 10-second receive timeout makes a missing packet fail the test with an exception
        /// instead of blocking it.
        /// </summary>
        MqttTestClient(TcpClient tcp)
        {
            this.tcp = tcp;
            stream = tcp.GetStream();
            tcp.ReceiveTimeout = 10000;
        }

        /// <summary>
        /// Retries while the port refuses connections, 50 times with 200 ms pauses, and lets the
        /// 51st failure propagate. It then sends CONNECT and reports the CONNACK return code
        /// through returnCode.
        /// </summary>
        public static MqttTestClient Connect(int port, string clientId, string user, string password, out int returnCode)
        {
            TcpClient tcp = null;
            for (int attempt = 0; tcp == null; attempt++)
            {
                try
                {
                    tcp = new TcpClient("127.0.0.1", port);
                }
                catch (SocketException) when (attempt < 50)
                {
                    Thread.Sleep(200); // the component starts its broker in the background
                }
            }
            var client = new MqttTestClient(tcp);
            var body = new List<byte>();
            body.AddRange(Text("MQTT"));
            body.AddRange(new byte[] { 4, 0xC2, 0, 60 }); // level 4; user, password, clean session; keep alive
            body.AddRange(Text(clientId));
            body.AddRange(Text(user));
            body.AddRange(Text(password));
            client.Send(0x10, body);
            var (header, ack) = client.Read();
            Assert.Equal(0x20, header);
            // The second CONNACK byte is the return code; the first holds the session-present
            // flag.
            returnCode = ack[1];
            return client;
        }

        public void Subscribe(string filter)
        {
            // Bytes 0, 1 are packet identifier 1, and the 0 added after the filter requests QoS 0.
            var body = new List<byte> { 0, 1 };
            body.AddRange(Text(filter));
            body.Add(0);
            // 0x82 is SUBSCRIBE with the flag bits the protocol requires, and the broker must
            // answer with SUBACK, 0x90.
            Send(0x82, body);
            Assert.Equal(0x90, Read().header);
        }

        public void Publish(string topic, string payload)
        {
            // A QoS 0 PUBLISH (0x30) has no packet identifier, so the body is the length-prefixed
            // topic followed by the raw payload, and no reply is awaited.
            var body = new List<byte>(Text(topic));
            body.AddRange(Encoding.UTF8.GetBytes(payload));
            Send(0x30, body);
        }

        public (string topic, string payload) Receive()
        {
            var (header, body) = Read();
            Assert.Equal(3, header >> 4);
            // The topic length is big-endian, and nonzero QoS bits in the header add a two-byte
            // packet id before the payload. E.g. plant/line1/count (17 bytes) at QoS 0 gives
            // payloadStart 2 + 17 = 19.
            int topicLength = body[0] << 8 | body[1];
            int payloadStart = 2 + topicLength + (((header >> 1) & 3) > 0 ? 2 : 0);
            return (Encoding.UTF8.GetString(body, 2, topicLength), Encoding.UTF8.GetString(body, payloadStart, body.Length - payloadStart));
        }

        /// <summary>
        /// MQTT string form: a two-byte big-endian length, then the UTF-8 bytes, e.g. MQTT becomes
        /// 0, 4 followed by the four letters.
        /// </summary>
        static byte[] Text(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            return new[] { (byte)(bytes.Length >> 8), (byte)bytes.Length }.Concat(bytes).ToArray();
        }

        void Send(int header, List<byte> body)
        {
            var packet = new List<byte> { (byte)header };
            int length = body.Count;
            do
            {
                // Remaining length uses seven bits per byte, least significant first, with the
                // high bit set while more bytes follow. E.g. 200 gives 72 | 0x80 = 0xC8, then 1.
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.Add(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.AddRange(body);
            stream.Write(packet.ToArray(), 0, packet.Count);
        }

        (int header, byte[] body) Read()
        {
            // ReadByte returns -1 once the broker has closed the connection, which is reported as
            // EndOfStreamException.
            int header = stream.ReadByte();
            if (header < 0)
            {
                throw new EndOfStreamException();
            }
            int length = 0, shift = 0, digit;
            do
            {
                digit = stream.ReadByte();
                // Reverses Send's encoding: each byte adds its low seven bits at the next shift
                // until a byte lacks the high bit, so 0xC8, 0x01 gives 72 + (1 << 7) = 200.
                length |= (digit & 0x7F) << shift;
                shift += 7;
            } while ((digit & 0x80) != 0);
            var body = new byte[length];
            // Read may return fewer bytes than asked for, so the loop continues until the whole
            // body is in.
            for (int read = 0; read < length;)
            {
                read += stream.Read(body, read, length - read);
            }
            return (header, body);
        }

        public void Dispose()
        {
            // Closing the TcpClient also closes the NetworkStream it handed out.
            tcp.Close();
        }
    }
}
