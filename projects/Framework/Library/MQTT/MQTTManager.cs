using Library.DataRepositoryShared.Syncronization;
using System;
using System.Linq;

namespace Library.MQTT
{
    /// <summary>
    /// The process-wide exchange of MQTT messages: the broker component adds what its clients
    /// publish, the IO interfaces add what they send, and everyone listening on
    /// MqttMessageAddedTrigger sees each message once it is stored.
    /// </summary>
    public class MQTTManager
    {
        /// <summary>
        /// Messages created longer ago than this leave ActiveMessages when the next message is added.
        /// </summary>
        static readonly TimeSpan MessageLifetime = TimeSpan.FromHours(1);

        public static MQTTManager Current { get; } = new MQTTManager();

        public ThreadsafeGenericList<MQTTMessage> ActiveMessages { get; } = new ThreadsafeGenericList<MQTTMessage>();

        /// <summary>
        /// Every topic a message has been added under, each once.
        /// </summary>
        public ThreadsafeGenericList<string> KnownTopics { get; } = new ThreadsafeGenericList<string>();

        public event EventHandler<MqttMessageAddedEventArgs> MqttMessageAddedTrigger;

        public void AddMessage(MQTTMessage message)
        {
            lock (KnownTopics)
            {
                if (!KnownTopics.ContainsItem(message.Topic))
                {
                    KnownTopics.AddItem(message.Topic);
                }
            }

            var cutOff = DateTime.Now - MessageLifetime;
            ActiveMessages.RemoveItems(ActiveMessages.GetList().Where(x => x.MessageCreated < cutOff).ToList());
            ActiveMessages.AddItem(message);

            MqttMessageAddedTrigger?.Invoke(this, new MqttMessageAddedEventArgs(message));
        }
    }
}
