using System;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Event
{
    /// <summary>
    /// Passes raised system events on to the handlers bound to the event's type, and runs the
    /// continuous tasks registered with it (a calculation off the GUI thread, then its GUI update).
    /// </summary>
    public interface IEventDispatcher
    {
        void RaiseEvent(ISystemEvent systemEvent);

        void RegisterBinding(Type eventType, Action<object> handler);

        void UnRegisterBinding(Type eventType, Action<object> handler);

        Guid RegisterContinuousGuiTask(string name, Action<object> action, int interval);

        Guid RegisterContinuousGuiTask(string name, Func<object, IContinuousTaskResult> calculationAction, Action<IContinuousTaskResult> updateGUIAction, object parameter = null, int interval = 1000);

        void EnableContinuousGuiTask(Guid id, bool executeNow = false);

        void DisableContinuousGuiTask(Guid id, bool cancelRunning);

        void UnregisterContinuousGuiTask(Guid id, bool cancelRunning);

        void StartEventThreads();

        void StopEventThreads();
    }
}
