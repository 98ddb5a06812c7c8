/*
 * Turns an OPC counter reading into single digital-input trigger events for the first black-box
 * input connected to the OPC input. The new reading is compared with the stored CurrentValue, and
 * the difference, or a wraparound count when the counter went down, is the number of events. A
 * batch is dropped when the server's last reading is more than a day old, or when the optional
 * rate filter finds too many events for the elapsed time. Otherwise the events are spread over the
 * time since LastChecked and raised through opcInstance.TriggerInputEvent. After any change the
 * stored value is updated and saved, whether or not events were raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Data.Client.Model;
using Module.IOInterface.Code;
using Opc.Da;
using Opc;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Component.IOInterface.Devices.OPCServer
{
    public partial class OPCUAInputItem
    {
        private void HandleOPCCounterInput(string value)
        {
            DateTime thisTime = RSDateTime.Now;
            // Only the first connected input is used. With none connected, nothing is done, and
            // CurrentValue is not updated either.
            dynamic blackBoxInput = ((RSReferenceCollectionBase)OPCInput.ConnectedBlackBoxInputs).FirstOrDefault();
            if (blackBoxInput != null)
            {
                long newValue = new long();
                if (Int64.TryParse(value.ToString(), out newValue))
                {
                    long currentValue = new long();
                    // If the stored value does not parse, currentValue stays 0, so the whole new
                    // reading counts as events.
                    Int64.TryParse(OPCInput.CurrentValue, out currentValue);
                    if (currentValue != newValue)
                    {
                        long eventCount;
                        if (currentValue > newValue)
                        {
                            // The counter is taken to have wrapped at MaxValue. For example, with
                            // MaxValue 1000, stored 990 and new 5, the count is 15.
                            eventCount = OPCInput.MaxValue - currentValue + newValue;
                            opcInstance._environment.Log.Information("Event counter has been reseted" + OPCInput.Caption + " number of events " + eventCount.ToString() + " Last value was " + currentValue.ToString() + " new value is " + newValue.ToString(), opcInstance.LogSection);
                        }
                        else
                        {
                            eventCount = newValue - currentValue;
                        }

                        // Stale batches are dropped but the value is still saved below, so they
                        // are never replayed.
                        if ((thisTime - OPCInput.OPCServer.LastReading).TotalDays > 1)
                        {
                            opcInstance._environment.Log.Warning("Because of old lastread date events has been rejected " + OPCInput.Caption + " number of events rejected " + eventCount.ToString() + " last read date " + OPCInput.OPCServer.LastReading.ToString(), opcInstance.LogSection);
                        }
                        else
                        {
                            // Splits the interval since LastChecked into eventCount + 1 slots, so 2
                            // events over 30 s give 10 s per event.
                            double timeperevent = (thisTime - LastChecked).TotalSeconds / (eventCount + 1);
                            bool rejected = false;
                            if (opcInstance.HasEventCounterFilter && OPCInput.FilterActive && OPCInput.FilterPeriod > 0 && OPCInput.FilterAmount > 0)
                            {
                                // With no earlier accepted batch, the filter window starts at
                                // LastChecked. If that is also unset, no filtering happens.
                                if (LastEventDate == default(DateTime))
                                    LastEventDate = LastChecked;
                                if (LastEventDate != default(DateTime))
                                {
                                    double periods = (thisTime - LastEventDate).TotalSeconds / OPCInput.FilterPeriod;
                                    // The allowance scales with the elapsed periods. For example,
                                    // with FilterPeriod 60, FilterAmount 10 and 120 s elapsed, the
                                    // allowance is 20, so 25 events are rejected. Counts up to
                                    // FilterAmount always pass.
                                    rejected = eventCount > OPCInput.FilterAmount * periods && eventCount > OPCInput.FilterAmount;
                                }
                            }
                            if (!rejected)
                            {
                                // One trigger with Data true is raised per counted event.
                                for (int n = 0; n < eventCount; n++)
                                {
                                    IOInterfaceInputTriggerEventArgs args = new IOInterfaceInputTriggerEventArgs()
                                    {
                                        InputNumber = blackBoxInput.IdNumber,
                                        Data = true,
                                        InputType = IOInterfaceSignalInputTypes.DigitalInput,
                                        IOInterfaceID = opcInstance.IOInterfaceID,
                                        timeStamp = LastChecked.AddSeconds(timeperevent * n + 1)
                                    };
                                    opcInstance.TriggerInputEvent(args);
                                }
                                // Only accepted batches restart the filter window, so after a
                                // rejection the elapsed time keeps growing and so does the
                                // allowance.
                                LastEventDate = thisTime;
                                opcInstance._environment.Log.Information("Events added on " + OPCInput.Caption + " number of events " + eventCount.ToString(), opcInstance.LogSection);
                            }
                            else
                            {
                                opcInstance._environment.Log.Warning("Events has been rejected on " + OPCInput.Caption + " number of events " + eventCount.ToString() + " filter is set to max " + OPCInput.FilterAmount.ToString() + " on a period of " + OPCInput.FilterPeriod.ToString() + "seconds. Number of events rejected " + eventCount.ToString() + " on a period of " + (thisTime - LastEventDate).TotalSeconds.ToString(), opcInstance.LogSection);
                            }
                        }

                        // Saving even after a rejection means rejected counts are not counted
                        // again on the next reading.
                        OPCInput.CurrentValue = newValue.ToString();
                        OPCInput.Model.Save(OPCInput);
                    }
                }
            }
        }
    }
}
