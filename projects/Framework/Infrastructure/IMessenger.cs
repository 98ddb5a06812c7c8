using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure
{
    /// <summary>
    /// Passes messages between parts of the program that do not know each other.
    /// </summary>
    public interface IMessenger
    {
        void Send<T>(T message);
        void Register<T>(object listener, Action<T> callback);
        void Unregister(object listener);
    }
}
