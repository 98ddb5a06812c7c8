/*
 * Forwards sending, registering and unregistering of messages to the single default MvvmLight
 * messenger, so every instance of this class reaches the same set of listeners.
 */
using System;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    public class Messenger : IMessenger
    {
        public void Send<T>(T message)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);
        }

        public void Register<T>(object listener, Action<T> callback)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register(listener, callback);
        }

        public void Unregister(object listener)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(listener);
        }
    }
}
