// Stand-in for the MQTTnet 3 library: the broker (MQTTnet.Server). It listens on TCP, checks each
// CONNECT with the connection validator, runs client publications through the interceptor and the
// received-message handler, and passes every accepted message on to the matching subscribers.
using MQTTnet.Client.Receiving;
using MQTTnet.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace MQTTnet.Server
{
    public interface IMqttServer
    {
        Task StartAsync(MqttServerOptions options);
        Task PublishAsync(MqttApplicationMessage applicationMessage);
        IMqttServer UseApplicationMessageReceivedHandler(Action<MqttApplicationMessageReceivedEventArgs> handler);
    }

    public class MqttServerOptions
    {
        public int DefaultEndpointPort { get; set; } = 1883;
        public Action<MqttConnectionValidatorContext> ConnectionValidator { get; set; }
        public Action<MqttApplicationMessageInterceptorContext> ApplicationMessageInterceptor { get; set; }
    }

    public class MqttServerOptionsBuilder
    {
        readonly MqttServerOptions options = new MqttServerOptions();

        public MqttServerOptionsBuilder WithDefaultEndpointPort(int port)
        {
            options.DefaultEndpointPort = port;
            return this;
        }

        public MqttServerOptionsBuilder WithConnectionValidator(Action<MqttConnectionValidatorContext> validator)
        {
            options.ConnectionValidator = validator;
            return this;
        }

        public MqttServerOptionsBuilder WithApplicationMessageInterceptor(Action<MqttApplicationMessageInterceptorContext> interceptor)
        {
            options.ApplicationMessageInterceptor = interceptor;
            return this;
        }

        public MqttServerOptions Build()
        {
            return options;
        }
    }

    public class MqttConnectionValidatorContext
    {
        public MqttConnectionValidatorContext(string clientId, string username, string password)
        {
            ClientId = clientId;
            Username = username;
            Password = password;
        }

        public string ClientId { get; }
        public string Username { get; }
        public string Password { get; }
        /// <summary>Success unless the validator says otherwise.</summary>
        public MqttConnectReasonCode ReasonCode { get; set; } = MqttConnectReasonCode.Success;
    }

    public class MqttApplicationMessageInterceptorContext
    {
        public MqttApplicationMessageInterceptorContext(string clientId, MqttApplicationMessage applicationMessage)
        {
            ClientId = clientId;
            ApplicationMessage = applicationMessage;
        }

        public string ClientId { get; }
        public MqttApplicationMessage ApplicationMessage { get; }
        /// <summary>False drops the message: no handler sees it and no subscriber gets it.</summary>
        public bool AcceptPublish { get; set; } = true;
    }

    public class MqttServer : IMqttServer
    {
        readonly Dictionary<string, MqttClientSession> sessions = new Dictionary<string, MqttClientSession>();
        readonly object processing = new object();
        Action<MqttApplicationMessageReceivedEventArgs> receivedHandler;
        TcpListener listener;

        internal MqttServerOptions Options { get; private set; } = new MqttServerOptions();

        public IMqttServer UseApplicationMessageReceivedHandler(Action<MqttApplicationMessageReceivedEventArgs> handler)
        {
            receivedHandler = handler;
            return this;
        }

        public Task StartAsync(MqttServerOptions options)
        {
            try
            {
                Options = options ?? throw new ArgumentNullException(nameof(options));
                // Binds only the IPv4 wildcard address, while MQTTnet's default endpoint also
                // listens on the IPv6 wildcard address where the system supports IPv6.
                listener = new TcpListener(IPAddress.Any, options.DefaultEndpointPort);
                listener.Start();
                new Thread(AcceptClients) { IsBackground = true, Name = "MQTT server " + options.DefaultEndpointPort }.Start();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        /// <summary>Sends a message of the server itself to the subscribers; it skips the interceptor and the received handler.</summary>
        public Task PublishAsync(MqttApplicationMessage applicationMessage)
        {
            if (applicationMessage == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(applicationMessage)));
            }
            Dispatch(applicationMessage);
            return Task.CompletedTask;
        }

        void AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var session = new MqttClientSession(this, client);
                new Thread(session.Run) { IsBackground = true, Name = "MQTT client" }.Start();
            }
        }

        internal void Register(MqttClientSession session)
        {
            MqttClientSession previous;
            lock (sessions)
            {
                sessions.TryGetValue(session.ClientId, out previous);
                sessions[session.ClientId] = session;
            }
            // A second connection with the same client id takes over; the old one is closed.
            previous?.Close();
        }

        internal void Unregister(MqttClientSession session)
        {
            lock (sessions)
            {
                if (session.ClientId != null && sessions.TryGetValue(session.ClientId, out var current) && current == session)
                {
                    sessions.Remove(session.ClientId);
                }
            }
        }

        /// <summary>A PUBLISH from a client: interceptor, received handler, then the subscribers.</summary>
        internal void ProcessClientMessage(string clientId, MqttApplicationMessage message)
        {
            lock (processing)
            {
                if (Options.ApplicationMessageInterceptor != null)
                {
                    var context = new MqttApplicationMessageInterceptorContext(clientId, message);
                    Options.ApplicationMessageInterceptor(context);
                    if (!context.AcceptPublish)
                    {
                        return;
                    }
                }
                receivedHandler?.Invoke(new MqttApplicationMessageReceivedEventArgs(clientId, message));
            }
            Dispatch(message);
        }

        void Dispatch(MqttApplicationMessage message)
        {
            MqttClientSession[] receivers;
            lock (sessions)
            {
                receivers = sessions.Values.ToArray();
            }
            foreach (var session in receivers)
            {
                session.Deliver(message);
            }
        }

        /// <summary>Matches a topic against a filter: '+' stands for one level, a last '#' for any number of levels.</summary>
        internal static bool TopicMatches(string filter, string topic)
        {
            var filterLevels = filter.Split('/');
            var topicLevels = topic.Split('/');
            if (topic.StartsWith("$") && (filterLevels[0] == "+" || filterLevels[0] == "#"))
            {
                return false;
            }
            for (int i = 0; i < filterLevels.Length; i++)
            {
                if (filterLevels[i] == "#")
                {
                    return true;
                }
                if (i >= topicLevels.Length || (filterLevels[i] != "+" && filterLevels[i] != topicLevels[i]))
                {
                    return false;
                }
            }
            return filterLevels.Length == topicLevels.Length;
        }

        internal static bool IsValidFilter(string filter)
        {
            var levels = filter.Split('/');
            for (int i = 0; i < levels.Length; i++)
            {
                var level = levels[i];
                if ((level.Contains("#") && (level != "#" || i != levels.Length - 1)) || (level.Contains("+") && level != "+"))
                {
                    return false;
                }
            }
            return filter.Length > 0;
        }
    }
}
