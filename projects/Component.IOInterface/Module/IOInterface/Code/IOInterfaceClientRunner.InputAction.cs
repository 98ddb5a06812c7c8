/*
 * Routes a triggered IO input to the action configured on it, read through dynamic binding. A
 * cycle-signal action with a producing unit goes to optimized or regular cycle handling, passing
 * the input's Inverted flag. Only the regular path also raises a cycle-signal event, and only when
 * the trigger data reads as true. A metric action records a measure, scaled by its factor, only on
 * true data.
 */
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        private void ExecuteInputAction(IOInterfaceInputTriggerEventArgs eventArgs, IRSProxyItem ioInterfaceInput)
        {
                _log.Debug("Execute input action", "IOInterface");

                // Dynamic binding means a missing member on the input or action throws at run
                // time, not compile time.
                dynamic ioInterfaceInputAction = ((dynamic)ioInterfaceInput).IOInterfaceInputAction;

                // Actions are matched by simple class name, so namespaces are ignored.
                if (ioInterfaceInputAction != null && (ioInterfaceInputAction.GetType().Name == RSEntityTypes.RSCycleSignalAction.ToString()) && (ioInterfaceInputAction.ProducingUnit != null))
                {
                    _log.Debug("Execute Cyclesignal action", "IOInterface");

                    // Because && short-circuits, OptimizedCycleHandling is only read once the
                    // existence check passes.
                    if ((TypeHelper.PropertyExist(ioInterfaceInputAction, "OptimizedCycleHandling"))
                        && (ioInterfaceInputAction.OptimizedCycleHandling))
                    {
                        ExecuteOptimizedCycleSignalAction(eventArgs, ioInterfaceInputAction, ((dynamic)ioInterfaceInput).Inverted);
                    }
                    else
                    {
                        ExecuteCycleSignalAction(eventArgs, ioInterfaceInputAction, ((dynamic)ioInterfaceInput).Inverted);

                        bool value = false;
                        // Data goes through its string form: "True" or "true" raise the event,
                        // while "1", "false" or null do not.
                        if ((eventArgs.Data != null) && (bool.TryParse(eventArgs.Data.ToString(), out value)) && value)
                        {
                            _eventDispatcher.RaiseEvent(new  IOInterfaceCycleSignalEvent
                            {
                                TimeStamp = eventArgs.timeStamp,
                                IOInterfaceInput = ioInterfaceInput
                            });
                        }
                    }
                }
                else if ((ioInterfaceInputAction != null) && (ioInterfaceInputAction.GetType().Name == ioMetricActionName))
                {
                    bool value = false;
                    if ((eventArgs.Data != null) && (bool.TryParse(eventArgs.Data.ToString(), out value)) && value)
                    {
                        IOMetricServiceClient.AddMeasure(ioInterfaceInputAction.IOMetric, eventArgs.timeStamp, ioInterfaceInputAction.Factor);
                    }
                }
        }
    }
}
