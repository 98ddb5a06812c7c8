/*
 * Handles a device status message received over MQTT by parsing its JSON payload and applying it
 * to the stored IO interface record. The record is saved after any version change, and before the
 * restart, communication, calibration and connection fields below are set. The reported input
 * bitmask is compared with the cached input states and the stored input items, and each mismatch
 * on a non-counter input is replayed through ExecuteInputEvent. Message timing is recorded, and
 * StatusTrigger is then raised with the cached input states; any exception after parsing is logged
 * and swallowed.
 */
#pragma warning disable 1591 // Disable missing documentation warnings.
#pragma warning disable IDE0002

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils.JSON;
using Library.MQTT;
using Module.IOInterface.Code;
using System;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
    public partial class RSIoT : IIOUnit
    {
        private void ExecuteStatusMessage(MQTTMessage message)
        {
            var status = JsonService.ParseTo<MQTTStatusMessage>(message.Payload);
            try
            {
                // A null or empty version is ignored, and LastUpdated moves only when the version
                // actually changes.
                if (
                    (status.v != null && status.v != "") &&
                    IOInterfaceInstance.Version != status.v
                    )
                {
                    IOInterfaceInstance.Version = status.v;
                    IOInterfaceInstance.LastUpdated = RSDateTime.Now;
                }

                Environment.Model.Save(IOInterfaceInstance);

                if (status.io != null)
                {
                    // Convert.ToString with base 2 puts the most significant bit first, so the
                    // string is reversed to put bit 0 at index 0. For example, io = 6 gives "110",
                    // reversed to "011", so input 0 is off and inputs 1 and 2 are on.
                    bool[] v = Convert.ToString(status.io.Value, 2).Reverse().Select(s => s.Equals('1')).ToArray();

                    for (int i = 0; i < NumberOfInputs; i++)
                    {
                        bool t = false;

                        // Leading zero bits are dropped from the binary string, so inputs past its
                        // length count as off.
                        if (i < v.Length)
                        {
                            t = v[i];
                        }
                        RSReferenceCollectionBase inputs = (RSReferenceCollectionBase)IOInterfaceInstance.Inputs;
                        // Input items are matched by IdNumber equal to the bit position.
                        dynamic inputItem = inputs.FirstOrDefault(x => { return (((dynamic)x).IdNumber == i); });
                        // A change is detected if the value differs from either the cached state
                        // or the stored item's status. The stored status is only read when an
                        // item exists.
                        if (inputStatus[i] != t || (inputItem != null && inputItem.Status != t))
                        {
                            // Counter inputs, and mismatches with no stored item, raise no event.
                            if (inputItem != null && !inputItem.IsCounterInput)
                            {
                                log.Warning("Missed status change detected! IOInterface " + IOInterfaceInstance.ID.ToString(), "RSIoT");

                                var now = RSDateTime.Now;

                                ExecuteInputEvent(t, inputItem.IdNumber, now, 0, now);
                            }
                        }

                    }

                }

                if (status.t != null)
                {
                    // Uses the device-reported Unix time when present, otherwise the local clock.
                    lastMessageRecieved = FromUnixTime(status.t.Value, 0d);
                }
                else
                {
                    lastMessageRecieved = RSDateTime.Now;
                }

                if (status.s != null)
                {
                    IOInterfaceInstance.LastRestart = FromUnixTime(status.s.Value, 0d);
                }

                // Always the local clock, even when the device sent its own time.
                IOInterfaceInstance.LastKnownCommunication = RSDateTime.Now;

                if (status.cal != null)
                {
                    IOInterfaceInstance.CalibrationStatus = status.cal;
                }
                if (status.c != null)
                {
                    IOInterfaceInstance.ConnectionInfo = status.c;
                }

                //Send updated status
                var res = new IOInterfaceInputStatusEventArgs();
                res.InputStatus = inputStatus;
                res.IOInterfaceID = IOInterfaceID;
                res.timeStamp = RSDateTime.Now;

                // Not reached if any earlier step throws.
                StatusTrigger(this, res);

            }
            catch (Exception e)
            {
                log.UnhandledException(e, "ExecuteStatusMessage");
            }
        }
    }
}
