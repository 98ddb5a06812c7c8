/*
 * Runs an MQTT broker inside the host system and bridges it with MQTTManager. InitializeComponent
 * reads the port, credentials, login switch and per-topic rate-limit exceptions from settings,
 * wires the publish interceptor and connection validator, and starts the server on a background
 * task once the framework is initialized. Messages that clients publish are wrapped and passed to
 * MQTTManager, whose MqttMessageAddedTrigger calls back here; internal messages are republished to
 * the broker, and every message updates a cached data tag. The static CurrentMQTTServer is shared
 * by all instances, and InitializeComponent must run before anything publishes.
 */
using Component.MQTTBroker.Services;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;
using Library.Data;
using Library.MQTT;
using Microsoft.Practices.Unity;
using MQTTnet;
using MQTTnet.Client.Receiving;
using MQTTnet.Protocol;
using MQTTnet.Server;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MQTTBroker
{
    public class MQTTBrokerComponent : Library.Data.IComponent
    {
        public Guid ComponentId { get => new Guid("744b5d48-a323-45a7-9a72-5fd5f3836a50"); }
        public string ComponentCaption { get => "MQTT Server Broker component"; }
        /// <summary>
        /// Inside this class, Environment means this property, not System.Environment.
        /// </summary>
        ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment Environment => ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
        public string ComponentDescription { get => "";}


        /// <summary>
        /// The copy has none of this instance's settings or server state until InitializeComponent
        /// is called on it.
        /// </summary>
        public Library.Data.IComponent Clone()
        {
            return new MQTTBrokerComponent();
            
        }

        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            // Each Id here is the key InitializeComponent uses to read the value back.
            // RateLimitExceptions takes "topic,milliseconds" pairs separated by ';', for example
            // "a/b,500;c/d,2000".
            return new List<ComponentSetting>()
            {
                new ComponentSetting(){ComponentID = this.ComponentId, Id = new Guid("fb893f3c-d62f-43c9-8ba8-d7027e09d333"), SettingName = "MQTTPort", Value = ""},
                 new ComponentSetting(){ComponentID = this.ComponentId, Id = new Guid("10322383-7ba6-45d6-b988-25f129d25957"), SettingName = "RateLimitExceptions", Value = ""},
                new ComponentSetting(){ComponentID = this.ComponentId, Id = new Guid("a6d8c401-c403-4676-b726-d8adfb21d242"), SettingName = "MQTTUser", Value = ""},
                new ComponentSetting(){ComponentID = this.ComponentId, Id = new Guid("bf00b450-3b14-48c1-b46a-7f4e57283040"), SettingName = "MQTTPassword", Value = ""},
                new ComponentSetting(){ComponentID = this.ComponentId, Id = new Guid("0f2066dc-065b-49e5-8d87-ff255aa070df"), SettingName = "DisableLogin", Value = "False"}
            };
        }
        public string MQTTUser = "";
        public string MQTTPassword = "";
        /// <summary>
        /// Keyed by "clientId:topic". It holds the last accepted payload and time for
        /// OnMessageIntercept.
        /// </summary>
        Dictionary<string, IncomingMessage> lastData = new Dictionary<string, IncomingMessage>();


        /// <summary>
        /// Keyed by exact topic string and shared by all clients; a matching entry replaces
        /// MinInterval for that topic.
        /// </summary>
        public Dictionary<string, TimeSpan> rateLimitExceptions = new Dictionary<string, TimeSpan>();
        public static TimeSpan MinInterval = TimeSpan.FromSeconds(60);
        public bool DisableLogin;

        public Task sendCurrentTimeTask;

        /// <summary>
        /// Publishes the current Unix time (seconds since 1970, UTC) every ten seconds.
        /// </summary>
        private void sendCurrentTime()
        {
            // Sleeping before publishing means the first time message goes out about ten seconds
            // after the server starts.
            while (true)
            {
                Thread.Sleep(10000);
                DateTime Time1970 = new DateTime(1970, 1, 1);

                // Rounded whole seconds, formatted with the invariant culture; for example 100.6
                // seconds becomes "101".
                var timeNow = Math.Round((DateTime.Now.ToUniversalTime()- Time1970).TotalSeconds).ToString(CultureInfo.InvariantCulture);
                var message = new MqttApplicationMessageBuilder()
                    .WithTopic($"rsproduction/server/{Environment.InstallationID.ToString()}/time")
                    .WithPayload(Encoding.UTF8.GetBytes(timeNow))
                    .WithContentType("application/json")
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
                    .Build();
                CurrentMQTTServer.PublishAsync(message);
            }
        }

        public static IMqttServer CurrentMQTTServer { get; set; }

        private ISystemManager rsproductionSystem { get; set; }

        /// <summary>
        /// Rejects a publish only when the same client sends the same bytes to the same topic
        /// within the interval; a different payload is always accepted. Rejected messages do not
        /// refresh lastData, so the window counts from the last accepted one. Example with 60 s:
        /// "5" at 0 s is accepted, "5" at 30 s is dropped, and "5" at 61 s is accepted and becomes
        /// the new reference.
        /// </summary>
        private void OnMessageIntercept(MqttApplicationMessageInterceptorContext context)
        {
            var key = context.ClientId + ":" + context.ApplicationMessage.Topic;

            var currentTime = DateTime.UtcNow;
            // A null payload counts as empty, so two empty publishes compare as equal.
            var payload = context.ApplicationMessage.Payload ?? new byte[0];

            // Check for rate limit violations
            if (lastData.TryGetValue(key, out var lastMessage))
            {
                var isSameValue = payload.SequenceEqual(lastMessage.payload);
                var minInterval = MinInterval;

                // Check if topic has a custom rate limit
                if (rateLimitExceptions.ContainsKey(context.ApplicationMessage.Topic))
                {
                    minInterval = rateLimitExceptions[context.ApplicationMessage.Topic];
                }

                if (isSameValue && (currentTime - lastMessage.time) < minInterval)
                {
                    context.AcceptPublish = false;
                    return;
                }
            }

            // Update tracking and accept message
            lastData[key] = new IncomingMessage(payload, currentTime);
            context.AcceptPublish = true;
        }


        class IncomingMessage
        {
            public byte[] payload;
            public DateTime time;

            public IncomingMessage(byte[] payload, DateTime time)
            {
                this.payload = payload;
                this.time = time;
            }
        }

        Dictionary<string, object> topicsTags = new Dictionary<string, object>();

        /// <summary>
        /// If the port setting is missing or not an integer, the port comes from the installation
        /// ID, for example 271234 gives 1234. If parsing DisableLogin throws, the user and password
        /// are already assigned and DisableLogin keeps its earlier value. A duplicate topic in the
        /// rate-limit list makes Add throw, so the error is logged and the remaining entries are
        /// skipped. The server task waits in 10-second polls for the framework before starting,
        /// then starts the time publisher.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            this.rsproductionSystem = system;

            CurrentMQTTServer = new MqttFactory().CreateMqttServer();
            var mqttServerOptionsBuilder = new MqttServerOptionsBuilder();

            // Get the portnumber from configuration. If no configuration is found, use the last 5 numbers of the installationID.

            int portNumber = 0;
            if (!int.TryParse(settings.Where(x => x.Id == new Guid("fb893f3c-d62f-43c9-8ba8-d7027e09d333")).Select(x => x.Value).FirstOrDefault(), out portNumber))
            {
                portNumber = (int)installationID - 270000; // The first digits of the installation ID are always 270 000
                if(portNumber < 1 || portNumber >65535) // Ports have a valid range from 1 to 65535
                {
                    portNumber = 1883; // Default MQTT port
                }
            }

            try
            {
                MQTTUser = settings.Where(x => x.Id == new Guid("a6d8c401-c403-4676-b726-d8adfb21d242")).Select(x => x.Value).FirstOrDefault();
                MQTTPassword = settings.Where(x => x.Id == new Guid("bf00b450-3b14-48c1-b46a-7f4e57283040")).Select(x => x.Value).FirstOrDefault();
                DisableLogin = bool.Parse(settings.Where(x => x.Id == new Guid("0f2066dc-065b-49e5-8d87-ff255aa070df")).Select(x => x.Value).FirstOrDefault());
            }
            catch (Exception)
            {
            }

            try
            {
                var exceptionsConfig = settings.Where(x => x.Id == new Guid("10322383-7ba6-45d6-b988-25f129d25957")).Select(x => x.Value).FirstOrDefault();
                if (exceptionsConfig != null && exceptionsConfig != "")
                {
                    foreach (var topicInfo in exceptionsConfig.Split(';'))
                    {
                        var parts = topicInfo.Split(',');
                        if (parts.Length == 2)
                        {
                            int exceptionMs = 60;
                            if (int.TryParse(parts[1], out exceptionMs))
                            {
                                rateLimitExceptions.Add(parts[0], TimeSpan.FromMilliseconds(exceptionMs));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Environment.Log.UnhandledException(ex, "MQTTBrokerComponent RateLimitExtraction");

            }

            mqttServerOptionsBuilder
                .WithDefaultEndpointPort(portNumber)
                .WithApplicationMessageInterceptor(OnMessageIntercept) //Rate limit for client messages
                .WithConnectionValidator(OnClientConnecting); //Authentication for clients

            system.Log.Information("MQTTBroker portnumber " + portNumber.ToString(), "MQTTBrokerComponent.InitializeComponent");

            MQTTManager.Current.MqttMessageAddedTrigger += Current_MqttMessageAddedTrigger;

            CurrentMQTTServer.UseApplicationMessageReceivedHandler(e =>
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(e.ApplicationMessage.Topic))
                    {
                        var payload = Encoding.UTF8.GetString(e.ApplicationMessage.Payload ?? new byte[0]);
                        SendMessage(e.ApplicationMessage);
                    }


                }
                catch (Exception ex)
                {
                    Environment.Log.UnhandledException(ex, "MQTTBrokerComponent");
                }
            });
            
            startMQTTServer = Task.Run(() =>
            {
                while (Environment == null || !Environment.FrameworkInitialized)
                {
                    System.Threading.Thread.Sleep(10 * 1000);
                }

                CurrentMQTTServer.StartAsync(mqttServerOptionsBuilder.Build());

                sendCurrentTimeTask = Task.Factory.StartNew(() => { sendCurrentTime(); });
            });


        }

        Task startMQTTServer;

        /// <summary>
        ///  Check username & password against the installation credentials
        ///  Check username & password against the locally configured user
        ///  Check username & password against system users in the MQTT client group
        /// </summary>
        /// <param name="context"></param>
        private void OnClientConnecting(MqttConnectionValidatorContext context)
        {
            // Any exception while checking rejects the client as if the credentials were wrong.
            try
            {
                // Allow all connections without login if disableLogin configuration is set to true
                if (DisableLogin)
                {
                    context.ReasonCode = MqttConnectReasonCode.Success; // Success
                    return;
                }

                var alnevioUser = "RSIoT" + Environment.InstallationID;
                // Both sides of the installation credential depend only on the InstallationID, so
                // any client that knows it can derive the password.
                var alnevioPassword = GenerateMD5Hash("<MQTT_PASSWORD_SALT>" + Environment.InstallationID);


                if (context.Username == alnevioUser && context.Password == alnevioPassword)
                {
                    context.ReasonCode = MqttConnectReasonCode.Success; // Success
                    Environment.Log.Information($"RSIoT Client {context.ClientId} connected successfully.", "MQTTBrokerComponent");
                    return;
                }

                // Only used when both the local user and the password are non-empty, so an empty
                // setting cannot match an empty login.
                if (!string.IsNullOrEmpty(MQTTUser) && !string.IsNullOrEmpty(MQTTPassword) && context.Username == MQTTUser && context.Password == MQTTPassword)
                {
                    context.ReasonCode = MqttConnectReasonCode.Success; // Success
                    Environment.Log.Information($"MQTT local set user {context.ClientId} connected successfully.", "MQTTBrokerComponent");
                    return;
                }

                var user = rsproductionSystem.UserManager.GetUsers().FirstOrDefault(x => x.AccountName == context.Username);
                if(user != null)
                {
                    dynamic u = Environment.Model.GetItem(user.GUID);
                    dynamic mqttClientGroup = Environment.Model.GetItem( new Guid("a03d7962-8b95-42eb-adf2-837de8f6dcf9"));

                    // The user must belong to the MQTT client group or be the super admin, and
                    // AuthenticateUser must return that user's own GUID.
                    if (u != null && (u.Groups.Contains(mqttClientGroup) || u.ID == DataRepositoryShared.RSInstances.RSSuperAdmin) && rsproductionSystem.UserManager.AuthenticateUser(user, context.Password) == user.GUID)
                    {
                        context.ReasonCode = MqttConnectReasonCode.Success; // Success
                        Environment.Log.Information($"User Client {context.ClientId} connected successfully.", "MQTTBrokerComponent");
                        return;
                    }

                }

                context.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                Environment.Log.Warning($"User client {context.ClientId} failed to connect with invalid credentials.", "MQTTBrokerComponent");


            }
            catch (Exception ex)
            {
                Environment.Log.UnhandledException("Error while trying to log into MQTT-Server " + (context.ClientId ?? "Unknown client") + " ", ex, "MQTTBrokerComponent");
                context.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;

            }
        }


        private void Current_MqttMessageAddedTrigger(object sender, MqttMessageAddedEventArgs e)
        {
            Environment.Log.Information($"Topic: {e.Message.Topic} created: {e.Message.MessageCreated} payload: {e.Message.Payload}", "MQTTMessage");

            // ExternalMessage marks messages that arrived through this broker, so they are not
            // published again. Handled stops the same internal message from being published twice.
            if (!e.Message.ExternalMessage && !e.Message.Handled)
            {
                var message = new MqttApplicationMessageBuilder()
                    .WithTopic(e.Message.Topic)
                    .WithPayload(e.Message.Payload)
                    .WithContentType("application/json")
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
                    .Build();
                CurrentMQTTServer.PublishAsync(message);
                e.Message.Handled = true;
            }


            // Runs for every message, whether or not it was republished.
            HandleMessage(e.Message);

        }

        void HandleMessage(MQTTMessage message)
        {
            // Tag lookup comes first because the metric update and the model save both work on the
            // returned tag.
            var tag = GetOrCreateTag(message);
            UpdateIOMetric(tag, message);
            UpdateDataModelWithMessage(tag, message);
        }

        void UpdateDataModelWithMessage(dynamic tag, MQTTMessage message)
        {
            // PropertyExist guards the dynamic Persist access for tags that do not have that
            // property. Otherwise the tag is saved only when global sync is on, or when Persist is
            // true and an IOMetric is set.
            if (Environment.Settings.MQTTSettings.SyncMessagesInModel || (TypeHelper.PropertyExist(tag, "Persist") && tag.Persist && tag.IOMetric != null))
            {
                tag.LastUpdated = message.MessageCreated;
                tag.Value = message.Payload;
                Environment.Model.Save(tag);
            }
        }

        dynamic GetOrCreateTag(MQTTMessage message)
        {

            // topicsTags caches one tag per topic for the life of this instance; entries are never
            // removed here.
            if (!topicsTags.TryGetValue(message.Topic, out dynamic tag))
            { // Not in the local cache, look the topic tag up in the model
                // On a cache miss, the first model tag whose Topic matches exactly is used.
                tag = ((IEnumerable<dynamic>)Environment.Model.GetItems(RSEntityTypes.MQTTDataTag, true)).FirstOrDefault(x => x.Topic == message.Topic);

                if (tag == null)
                { // If the topic dont exist, create a new topic.
                    // An unknown topic gets a new tag that is saved at once, so the next lookup in
                    // the model finds it.
                    tag = Environment.Model.CreateNew(RSEntityTypes.MQTTDataTag);
                    tag.Topic = message.Topic;
                    Environment.Model.Save(tag);
                }

                topicsTags.Add(message.Topic, tag);
            }


            return tag;
        }


        void UpdateIOMetric(dynamic tag, MQTTMessage message)
        {
            try
            {
                // Parser errors are logged and swallowed, so HandleMessage still goes on to update
                // the data model.
                mqttValueParser.HandleMQTTMessage(tag, message);
            }
            catch (Exception ex)
            {
                Environment.Log.UnhandledException(ex, "UpdateIOMetric");
            }


        }


        private void SendMessage(MqttApplicationMessage applicationMessage)
        {

            // The payload is decoded as UTF-8 text, and a null payload becomes an empty string.
            var message = new MQTTMessage()
            {
                Topic = applicationMessage.Topic,
                Payload = Encoding.UTF8.GetString(applicationMessage.Payload ?? new byte[0]),
                MessageCreated = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now,
                ExternalMessage = true // To indicate that the message comes from an external client and started at this broker.
            };

            // AddMessage raises MqttMessageAddedTrigger, which leads back to
            // Current_MqttMessageAddedTrigger.
            MQTTManager.Current.AddMessage(message);
        }

        static string GenerateMD5Hash(string input)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // ASCII encoding turns any non-ASCII character into '?', so such inputs hash as if
                // they contained '?'.
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // The "x2" format gives two lowercase hex digits per byte, so the result is
                    // always 32 characters long.
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        MQTTValueParser mqttValueParser = new MQTTValueParser();
    }
}
