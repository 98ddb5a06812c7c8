using System;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
            /// <summary>
            /// Handles one input change from an I/O device. It does nothing unless a configured
            /// input with a linked action matches both the input number and the interface id.
            /// </summary>
            private void ExecuteIOInterfaceInputTrigger(object sender, IOInterfaceInputTriggerEventArgs EventArgs)
        {
            try
            {
                _log.Debug("Starting @ ExecuteIOInterfaceInputTrigger", "IOInterface");

                // Input numbers are matched together with the interface id, so equal numbers on
                // different devices stay apart. Inputs without an interface are skipped.
                dynamic IOInterfaceInputAction = _model.GetItems(RSEntityTypes.RSIOInterfaceInput, true).Cast<dynamic>().FirstOrDefault(x => (x.IOInterface != null) && (x.IdNumber == EventArgs.InputNumber) && (x.IOInterface.IdNumber == EventArgs.IOInterfaceID));
                string actionType = "";
                if ((IOInterfaceInputAction != null) && (IOInterfaceInputAction.IOInterfaceInputAction != null))
                {
                    actionType = IOInterfaceInputAction.IOInterfaceInputAction.GetType().Name;
                }
                if ((IOInterfaceInputAction != null) && (IOInterfaceInputAction.IOInterfaceInputAction != null))
                {
                    // Cycle-signal actions and non-boolean data raise no edge event, but still
                    // reach the action below.
                    if ((actionType != RSEntityTypes.RSCycleSignalAction.ToString()) && (EventArgs.Data is bool))
                    {
                        // Inverted flips polarity. For example, data true with Inverted true
                        // counts as a falling edge.
                        if (((bool)EventArgs.Data) != IOInterfaceInputAction.Inverted)
                        {
                            // Each raise has its own catch, so a dispatcher failure is logged and
                            // the linked action still runs.
                            try
                            {
                                {
                                    IEventDispatcher eventDispatcher = _eventDispatcher;
                                    IOInterfaceInputUpFlankChangeEvent obj = new IOInterfaceInputUpFlankChangeEvent();
                                    obj.TimeStamp = EventArgs.timeStamp;
                                    obj.IOInterfaceInput = IOInterfaceInputAction;
                                    obj.Cycles = EventArgs.NumberOfEvents;
                                    obj.LastTimeStamp = EventArgs.LastTimeStamp;
                                    eventDispatcher.RaiseEvent(obj);
                                }
                            }
                            catch (Exception ex)
                            {

                                _log.UnhandledException(ex, "ExecuteIOInterfaceInputTrigger");
                            }
                        }
                        else
                        {
                            try
                            {
                                {
                                    IEventDispatcher eventDispatcher = _eventDispatcher;
                                    IOInterfaceInputDownFlankChangeEvent obj = new IOInterfaceInputDownFlankChangeEvent();
                                    obj.TimeStamp = EventArgs.timeStamp;
                                    obj.IOInterfaceInput = IOInterfaceInputAction;
                                    obj.Cycles = EventArgs.NumberOfEvents;
                                    obj.LastTimeStamp = EventArgs.LastTimeStamp;
                                    eventDispatcher.RaiseEvent(obj);
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.UnhandledException(ex, "ExecuteIOInterfaceInputTrigger");
                            }
                        }
                    }
                    
                    ExecuteInputAction(EventArgs, IOInterfaceInputAction);
                }
            }
            catch (Exception e)
            {
                // Keeps exceptions from reaching the event source.
                _log.UnhandledException(e, "ExecuteIOInterfaceInputTrigger");
            }
        }

    }

}
