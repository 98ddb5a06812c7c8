/*
 * Turns a counter reading for an input into single digital-input trigger events on the first
 * connected black-box input. The difference from the stored previous reading gives the event
 * count. When the counter drops below the previous value, the count is taken as a wrap past
 * MaxValue. Events are dropped if the interface's last reading is over a day old or if the
 * optional rate filter trips. Otherwise they are spread in time between LastChecked and now, and
 * the new reading is then saved on the input entity.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;

namespace Component.IOInterface
{
    public partial class DataInterfaceInputItem
    {
        private void HandleCounterInput(string value)
        {

            DateTime CurrentDateTime = RSDateTime.Now;

            dynamic ConnectedInput = ((RSReferenceCollectionBase)InputEntity.ConnectedBlackBoxInputs).FirstOrDefault();

            // Without a connected input or an integer value nothing happens, and the reading is
            // not saved either.
            if ((bool)(ConnectedInput != null) && (long.TryParse(value.ToString(), out long CurrentValue)))
            {

                long PreviousValue;
                long NumberOfEvents;
                bool RejectEvents = false;

                // An empty or non-numeric stored value leaves PreviousValue at 0; the empty check
                // below turns such a first reading into a baseline without events.
                long.TryParse(InputEntity.CurrentValue, out PreviousValue);

                if (PreviousValue != CurrentValue && InputEntity.CurrentValue != "")
                {

                    if (PreviousValue > CurrentValue)
                    {
                        // Wrap example: MaxValue 1000, previous 990, current 5 gives 10 + 5 = 15
                        // events.
                        NumberOfEvents = (InputEntity.MaxValue - PreviousValue) + CurrentValue;

                        dataInterfaceInstance._environment.Log.Information("Event counter has been reseted" + InputEntity.Caption + " number of events " + NumberOfEvents.ToString() + " Last value was " + PreviousValue.ToString() + 
                            " new value is " + CurrentValue.ToString(), dataInterfaceInstance.LogSection);
                    }
                    else
                    {
                        NumberOfEvents = CurrentValue - PreviousValue;
                    }


                    // Dropped events are lost, because the new reading is still saved below.
                    if ((CurrentDateTime - InputEntity.DataInterface.LastReading).TotalDays > 1)
                    {
                        dataInterfaceInstance._environment.Log.Warning("Because of old lastread date events has been rejected " + InputEntity.Caption + " number of events rejected " + NumberOfEvents.ToString() +
                            " last read date " + InputEntity.DataInterface.LastReading.ToString(), dataInterfaceInstance.LogSection);
                    }
                    else
                    {
                        // Elapsed time is cut into NumberOfEvents + 1 slots, so 60 seconds with 2
                        // events gives 20 seconds apart.
                        double SpreadSeconds = (CurrentDateTime - LastChecked).TotalSeconds / (NumberOfEvents + 1);


                        if (dataInterfaceInstance.HasEventCounterFilter && InputEntity.FilterActive && InputEntity.FilterPeriod > 0 && InputEntity.FilterAmount > 0)
                        {

                            // On the first filtered reading the filter window starts at
                            // LastChecked.
                            if (LastEventDate == default(DateTime))
                            { LastEventDate = LastChecked; }

                            if (LastEventDate != default(DateTime))
                            {
                                double PeriodFactor = (CurrentDateTime - LastEventDate).TotalSeconds / InputEntity.FilterPeriod;

                                // The count must exceed both FilterAmount scaled by elapsed
                                // periods and FilterAmount itself. With amount 10, period 60 s and
                                // 30 s elapsed, the limit is 5 but 10 still applies, so 12 events
                                // are rejected.
                                RejectEvents = NumberOfEvents > InputEntity.FilterAmount * PeriodFactor && NumberOfEvents > InputEntity.FilterAmount;
                            }
                        }

                        if (!RejectEvents)
                        {
                            for (int i = 0; i < NumberOfEvents; i++)
                            {

                                // Each timestamp is LastChecked plus SpreadSeconds times the index
                                // plus one second.
                                IOInterfaceInputTriggerEventArgs DiginputEvent = new IOInterfaceInputTriggerEventArgs
                                {
                                    IOInterfaceID = dataInterfaceInstance.IOInterfaceID,
                                    InputType = IOInterfaceSignalInputTypes.DigitalInput,
                                    Data = true,
                                    InputNumber = ConnectedInput.IdNumber,
                                    timeStamp = LastChecked.AddSeconds(SpreadSeconds * i + 1)
                                };

                                dataInterfaceInstance.TriggerInputEvent(DiginputEvent);
                            }

                            // The window moves only when events are emitted, so after a rejection
                            // the next check measures from the older date.
                            LastEventDate = CurrentDateTime;

                        }
                        else
                        {
                            dataInterfaceInstance._environment.Log.Warning("Events has been rejected on " + InputEntity.Caption + " number of events " + NumberOfEvents.ToString() +
                                    " filter is set to max " + InputEntity.FilterAmount.ToString() + " on a period of " + InputEntity.FilterPeriod.ToString() + "seconds. Number of events rejected " + NumberOfEvents.ToString() +
                                    " on a period of " + (CurrentDateTime - LastEventDate).TotalSeconds.ToString(), dataInterfaceInstance.LogSection);
                        }


                    }

                    // Saved whether events were emitted or rejected, so the next difference is
                    // taken from this reading.
                    InputEntity.CurrentValue = CurrentValue.ToString();
                    InputEntity.Model.Save(InputEntity);
                    return;
                }

                // Reached when the reading is unchanged or is the first baseline.
                InputEntity.CurrentValue = CurrentValue.ToString();
                InputEntity.Model.Save(InputEntity);
            }
        }
    }
}
