using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// Passes raised system events on to the handlers bound to the event's type.
    /// </summary>
    public interface IEventDispatcher
    {
        void RaiseEvent(ISystemEvent systemEvent);

        void RegisterBinding(Type eventType, Action<object> handler);

        void UnRegisterBinding(Type eventType, Action<object> handler);
    }
}
