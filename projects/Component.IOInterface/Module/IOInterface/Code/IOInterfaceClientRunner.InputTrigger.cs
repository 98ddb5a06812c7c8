/*
 * Turns a raw input trigger into the matching configured IO interface input, raises an up-flank or
 * down-flank change event for it, and then runs its input action through ExecuteInputAction.
 * Inputs with no configured action are ignored, and every failure is logged instead of being
 * thrown back to the caller.
 */
using System;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
            /// <summary>
            /// Handler for an input trigger that carries the interface ID, the input number, the
            /// raw data and the timestamp and cycle details.
            /// </summary>
            private void ExecuteIOInterfaceInputTrigger(object sender, IOInterfaceInputTriggerEventArgs eventArgs)
        {
            try
            {
                _log.Debug("Starting @ ExecuteIOInterfaceInputTrigger", "IOInterface");

                // The null check on IOInterface comes first, so && stops before
                // x.IOInterface.IdNumber is read on an unlinked input; if nothing matches, the
                // result is null.
                dynamic ioInterfaceInput = _model.GetItems(RSEntityTypes.RSIOInterfaceInput, true).Cast<dynamic>().FirstOrDefault(x => (x.IOInterface != null) && (x.IdNumber == eventArgs.InputNumber) && (x.IOInterface.IdNumber == eventArgs.IOInterfaceID));
                string actionType = "";
                if ((ioInterfaceInput != null) && (ioInterfaceInput.IOInterfaceInputAction != null))
                {
                    // The runtime type name of the action is compared with an RSEntityTypes name
                    // below.
                    actionType = ioInterfaceInput.IOInterfaceInputAction.GetType().Name;
                }
                if ((ioInterfaceInput != null) && (ioInterfaceInput.IOInterfaceInputAction != null))
                {
                    // Cycle signal actions and non-bool data raise no flank event, but they still
                    // reach ExecuteInputAction.
                    if ((actionType != RSEntityTypes.RSCycleSignalAction.ToString()) && (eventArgs.Data is bool))
                    {
                        // Inverted swaps the direction: data true with Inverted false gives an up
                        // flank, and data true with Inverted true gives a down flank.
                        if (((bool)eventArgs.Data) != ioInterfaceInput.Inverted)
                        {
                            // This inner try means a failing dispatch is logged while the input
                            // action below still runs.
                            try
                            {
                                {
                                    IEventDispatcher eventDispatcher = _eventDispatcher;
                                    IOInterfaceInputUpFlankChangeEvent obj = new IOInterfaceInputUpFlankChangeEvent();
                                    obj.TimeStamp = eventArgs.timeStamp;
                                    obj.IOInterfaceInput = ioInterfaceInput;
                                    obj.Cycles = eventArgs.NumberOfEvents;
                                    obj.LastTimeStamp = eventArgs.LastTimeStamp;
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
                                    obj.TimeStamp = eventArgs.timeStamp;
                                    obj.IOInterfaceInput = ioInterfaceInput;
                                    obj.Cycles = eventArgs.NumberOfEvents;
                                    obj.LastTimeStamp = eventArgs.LastTimeStamp;
                                    eventDispatcher.RaiseEvent(obj);
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.UnhandledException(ex, "ExecuteIOInterfaceInputTrigger");
                            }
                        }
                    }
                    
                    // This runs for every matched input that has an action, whichever flank branch
                    // was taken or skipped.
                    ExecuteInputAction(eventArgs, ioInterfaceInput);
                }
            }
            catch (Exception e)
            {
                _log.UnhandledException(e, "ExecuteIOInterfaceInputTrigger");
            }
        }

    }

}
