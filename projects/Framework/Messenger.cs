/*
 * Forwards sends, registrations and unregistrations to the single default MVVM Light messenger.
 * Every instance therefore shares one message bus, and a listener registered through one instance
 * receives messages sent through another.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using GalaSoft.MvvmLight.Messaging;

namespace ALNEVIO.RSProduction.Framework
{
    public class Messenger : IMessenger
    {


        public void Send<T>(T message)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<T>(message);
         
        }

        public void Register<T>(object listener, Action<T> callback)
        {
 
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<T>(listener, callback);
        }

        public void Unregister(object listener)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(listener);
        }
    }
}
