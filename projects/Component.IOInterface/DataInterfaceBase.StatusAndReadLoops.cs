/*
 * Runs the background polling for the data interface. One loop raises a status event about once a
 * second while connected and refreshes each input's status message. Another finds polled inputs
 * that are due and reads them in batches capped by MaxReadAmount. A helper rereads the inputs
 * linked to a triggering input until their server read dates catch up. Both loops stop on the
 * shared cancelExecution flag, check Connected, and log and swallow exceptions so one failed pass
 * does not end the thread.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Microsoft.Practices.Unity;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        private static string globalLockVariable = "LOCK";

        /// <summary>
        /// Status loop that sleeps one second per pass. External calls to TriggerStatusUpdate also
        /// set lastStatusRead, which postpones the next automatic status event.
        /// </summary>
        private void UpdateStatusMethod()
        {

            while (!cancelExecution)
            {
                try
                {
                    if (this.Connected)
                    {
                        if (lastStatusRead < RSDateTime.Now.AddSeconds(-1))
                        {
                            // Update status
                            TriggerStatusUpdate();
                        }
                    }
                    // Runs even while disconnected, so disabled and subscription messages keep
                    // updating.
                    UpdateInputQualityStatus();
                }
                catch (Exception e)
                {
                    LogException("UpdateStatusMethod", e);
                }
                Thread.Sleep(1000);
            }
        }

        private void UpdateInputQualityStatus()
        {
            // ToList takes a snapshot of the list, so the loop walks a fixed set. Enabled inputs
            // without a subscription get no message here.
            foreach (var input in dataInterfaceInputItems.GetList().ToList())
            {
                if (!input.Enabled)
                {
                    input.UpdateStatusMessage("Disabled input");
                }
                else if (input.IsSubscription)
                {
                    if (VerifySubscription(input))
                    {
                        input.UpdateStatusMessage("Subscription OK");
                    }
                    else
                    {
                        input.UpdateStatusMessage("Subscription error");
                    }

                }
            }
        }

        private void DoReadInputsMethod()
        {

            // Passes run roughly every 10 ms while connected and every 510 ms while disconnected.
            while (!cancelExecution)
            {
                try
                {
                    if (this.Connected)
                    {
                        DateTime now = ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now;
                        // An unsubscribed input is due when it is healthy and its Refreshrate in
                        // milliseconds has passed since LastChecked, or when it is in error and 5
                        // seconds have passed since LastReadDateAttempt. For example, Refreshrate
                        // 500 with LastChecked at 12:00:00.000 makes it due after 12:00:00.500.
                        List<DataInterfaceInputItem> readList = dataInterfaceInputItems.GetList().Where(x =>
                                x.CurrentSubscription == null &&
                                ((!x.InError && x.LastChecked.AddMilliseconds(x.Refreshrate) < now) ||
                                (x.InError && x.LastReadDateAttempt.AddSeconds(5) < now))).ToList();

                        if (readList.Count > 0)
                        {
                            // Ordering by the oldest attempt first means that when more than
                            // MaxReadAmount items are due, the leftovers are first in line on
                            // later passes.
                            Read(readList.OrderBy(x => x.LastReadDateAttempt).Take(MaxReadAmount).ToList());
                        }


                        // Subscribed inputs that match the same due rule only get LastChecked
                        // reset and are never read by this loop.
                        foreach (var dataInterfaceInputItem in dataInterfaceInputItems.GetList().Where(x =>
                            x.CurrentSubscription != null &&
                             ((!x.InError && x.LastChecked.AddMilliseconds(x.Refreshrate) < now) ||
                                (x.InError && x.LastReadDateAttempt.AddSeconds(5) < now))).ToList())
                        {
                            dataInterfaceInputItem.LastChecked = RSDateTime.Now;
                        }
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }
                }
                catch (Exception e)
                {
                    LogException("DoReadInputs", e);
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Raises StatusTrigger only when it has handlers, then records the time that the status
        /// loop compares against.
        /// </summary>
        public void TriggerStatusUpdate()
        {
            if (StatusTrigger != null)
            {
                StatusTrigger(this, new IOInterfaceInputStatusEventArgs());
            }
            lastStatusRead = RSDateTime.Now;
        }

        public void TriggerInputEvent(IOInterfaceInputTriggerEventArgs eventArgs)
        {
            InputTrigger(this, eventArgs);
        }

        public int MaxMonitoredItemsPerSubscription { get; set; }

        /// <summary>
        /// Reports failure as false instead of throwing, and records the exception on the item
        /// through ReadError.
        /// </summary>
        private bool VerifyInput(DataInterfaceInputItem inputItem)
        {
            try
            {
                Read(inputItem.InputEntity);

                return true;
            }
            catch (Exception e)
            {
                inputItem.ReadError("Could not read value", "VerifyInput", e);
                return false;
            }
        }

        /// <summary>
        /// Reads the enabled linked inputs that exist in dataInterfaceInputItems, then checks
        /// whether any of them has a ServerReadDate older than serverDate. If one does, it waits
        /// 100 ms and tries again, for up to 10 passes, which is about one second of sleeping.
        /// Inputs not found by GetItem are skipped in both steps.
        /// </summary>
        public void TriggerConnectedInputs(DataInterfaceInputItem inputItem, DateTime serverDate)
        {
            if (inputItem.InputEntity.TriggerReadOnInputs.Count > 0)
            {
                List<DataInterfaceInputItem> reads = new List<DataInterfaceInputItem>();
                int count = 0;
                while (count < 10)
                {
                    foreach (var readInput in inputItem.InputEntity.TriggerReadOnInputs)
                    {
                        if (readInput.Enabled)
                        {
                            DataInterfaceInputItem dataInterfaceInputItem = dataInterfaceInputItems.GetItem(readInput.ID);
                            if (dataInterfaceInputItem != null)
                            {
                                reads.Add(dataInterfaceInputItem);
                            }
                        }
                    }

                    if (reads.Count > 0)
                        Read(reads, true);

                    bool retest = false;
                    foreach (var item in inputItem.InputEntity.TriggerReadOnInputs)
                    {
                        if (item.Enabled)
                        {
                            DataInterfaceInputItem testItem = dataInterfaceInputItems.GetItem(item.ID);
                            if (testItem != null && testItem.ServerReadDate < serverDate)
                                retest = true;
                        }
                    }
                    // All linked inputs are fresh, so it returns without throwing.
                    if (!retest)
                        return;
                    count++;
                    Thread.Sleep(100);
                }
                // Reached only when the tenth pass still found a stale reading.
                throw new Exception("Could not get fresh readings from " + UnitModel);


            }


        }
    }
}
