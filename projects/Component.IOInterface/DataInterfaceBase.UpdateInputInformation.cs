/*
 * Keeps an in-memory table of input items in step with the enabled inputs of the current data
 * interface entity, running in a loop until cancelExecution is set. Each pass calls Connect and,
 * if connected, adds new items, updates existing ones and their subscriptions, drops items whose
 * input is gone, then waits 30 seconds. If not connected, every enabled input is marked with
 * Quality "Bad" and a connection-lost message, and the loop retries after 2 seconds. Exceptions
 * are logged and the loop carries on instead of ending the thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
        // Needs to be run continuously to retrieve new input and remove old input
        private void UpdateInputInformationMethod()
        {
            // The flag is only checked at the top of each pass, so a stop request can wait out a
            // full 30-second sleep.
            while (!cancelExecution)
            {
                // This outer catch handles failures from Connect or the Connected check, and the
                // 2-second pause keeps a repeating failure from spinning the loop.
                try
                {
                    // Try to connect to the current interface
                    Connect();

                    // Check if a active connection was made
                    if (Connected)
                    {
                        // Add all new input tags to the list
                        try
                        {
                            // Lookup all input tags for this interface that are enabled
                            var allInputs = ((RSReferenceCollectionBase) CurrentDataInterfaceEntity.Inputs).Where(x => ((dynamic)x).Enabled).ToList();

                            // The per-input try lets one faulty entity be logged and skipped while
                            // the remaining inputs are still processed.
                            foreach (dynamic inputEntity in allInputs)
                            {
                                try
                                {
                                    // Verify if input object already exists in the list
                                    if (dataInterfaceInputItems.ContainsKey(inputEntity.ID))
                                    {
                                        // Update the subscription state and settings of the existing item
                                        DataInterfaceInputItem existingItem = dataInterfaceInputItems.GetItem(inputEntity.ID);

                                        // There are three cases: a subscription is wanted but
                                        // missing, so it is created; one exists but is no longer
                                        // wanted, so it is refreshed with true to remove it; or
                                        // one is wanted and present, so it is only verified. An
                                        // item with no subscription that wants none is left as is.
                                        if (existingItem.IsSubscription && existingItem.CurrentSubscription == null)
                                        {
                                            LogMessage("Subscription is missing");
                                            RefreshSubscription(existingItem, false);
                                        }
                                        else if (!existingItem.IsSubscription && existingItem.CurrentSubscription != null)
                                        {
                                            LogMessage("Subscription should be removed");
                                            RefreshSubscription(existingItem, true);
                                        }
                                        else if (existingItem.IsSubscription)
                                        {
                                            VerifySubscription(existingItem);
                                        }

                                        // Refresh rate and node ID are copied again on every pass
                                        // so edits to the entity reach existing items, and
                                        // continue skips the creation path below.
                                        existingItem.Refreshrate = inputEntity.Refreshrate;
                                        existingItem.NodeID = ExtractNodeId(inputEntity);
                                        continue;
                                    }

                                    // Create new item and add input entity reference
                                    var newItem = new DataInterfaceInputItem(this)
                                    {
                                        NodeID = ExtractNodeId(inputEntity),
                                        InputEntity = inputEntity
                                    };

                                    // Update status message and set refreshrate
                                    newItem.UpdateStatusMessage("Not initialized");
                                    // A new item subscribes only when IsSubscription is true, and
                                    // it is already in the table before RefreshSubscription is
                                    // called.
                                    newItem.Refreshrate = inputEntity.Refreshrate;

                                    // Add new item to list
                                    dataInterfaceInputItems.AddItem(inputEntity.ID, newItem);

                                    // Check if subscription mode is enabled for this tag
                                    if (newItem.IsSubscription)
                                        RefreshSubscription(newItem, false);
                                }
                                catch (Exception e)
                                {
                                    LogException("UpdateInputInformationMethod", e);
                                }
                            }

                            // Validate if input information is still available
                            foreach (var inputItem in dataInterfaceInputItems.GetList())
                            {
                                // Each stored item is matched by ID against the enabled list; an
                                // item whose input was disabled or deleted is not found.
                                var found = false;

                                foreach (var inputEntity in allInputs)
                                {
                                    if (inputEntity.ID == inputItem.ID)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                // An item is also dropped when its InputEntity is null, and its
                                // subscription is refreshed with true before it leaves the table.
                                if (!found || inputItem.InputEntity == null)
                                {
                                     RefreshSubscription(inputItem, true);
                                     dataInterfaceInputItems.RemoveItem(inputItem.ID);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogException("UpdateInputInformationMethod", e);
                        }

                        // This 30-second wait runs after each connected pass, even when updating
                        // threw.
                        Thread.Sleep(30000);
                    }
                    else
                    {
                        // Set error message for all inputs
                        try
                        {
                            // The same Enabled filter is used here, so disabled inputs keep
                            // whatever error message and quality they had before.
                            var allInputs =  ((RSReferenceCollectionBase) CurrentDataInterfaceEntity.Inputs).Where(x => ((dynamic)x).Enabled).ToList();

                            foreach (dynamic inputEntity in allInputs)
                            {
                                // The message includes UnitModel to name the unit whose connection
                                // was lost.
                                inputEntity.Errormessage = $"Connection lost to {UnitModel}";
                                inputEntity.Quality = "Bad";
                            }
                        }
                        catch (Exception e)
                        {
                            LogException("Error while setting no connection on inputs", e);
                        }
                        Thread.Sleep(2000);
                    }
                }
                catch (Exception e)
                {
                    LogException("UpdateInputInformationMethod", e);
                    // This pause keeps an exception thrown on every pass from retrying in a tight
                    // loop.
                    Thread.Sleep(2000);
                }
            }
        }
    }
}
