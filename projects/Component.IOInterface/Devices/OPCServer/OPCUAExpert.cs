/*
 * Connects to an OPC UA server and keeps the enabled inputs of the current OPC server model object
 * supplied with values, either through subscriptions or through batched polling, and also writes
 * values and browses the address space into tag folders. InitializeOPClient starts two background
 * loops. UpdateOPCInputInformationMethod connects, matches oPCInputItems against the configured
 * inputs every 30 seconds and adds, moves or removes monitored items. DoReadInputsMethod polls the
 * items that have no subscription. Subscription callbacks and batch reads store value, quality and
 * error state on OPCInputItem entries, and ReadValue serves callers from that cache only. The
 * session, the namespace table, activeSubscriptions and oPCInputItems are shared by all of these,
 * and DisposeSession empties them so the next Connect rebuilds everything from scratch.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Utils;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UnifiedAutomation.UaBase;
using UnifiedAutomation.UaClient;

namespace Component.IOInterface.Devices.OPCServer
{
    public class OPCUAExpert : OPCServer
    {
        /// <summary>
        /// Builds a new Guid from the fixed string on every access, so the value is the same each
        /// time.
        /// </summary>
        public override Guid OPCServerTypeGuid { get { return new Guid("03ccd3fa-bc36-4821-94ca-52437dd59af4"); } }


        /// <summary>
        /// Reads the node's current value and its DataType from the server, converts the new state
        /// to that type, and writes only when the text differs. Returns the new text, the unchanged
        /// current text, or the exception message. Errors never propagate to the caller.
        /// </summary>
        public override string WriteValue(object newState, IRSProxyItem tag)
        {
            try
            {
                var currentState = Read(tag);

                var readDataType = ReadType(tag);

                var nodeToBeWritten = this.ExtractNodeId(tag);

                // The new state is reduced to trimmed text so every input, whatever its CLR type,
                // goes through the same cast into the node's built-in type.
                object writeValue = newState.ToString().Trim();

                try
                {
                    writeValue = TypeUtils.Cast(writeValue, readDataType);
                }
                catch (FormatException)
                {
                    // When the first cast fails, the text is given another decimal separator or
                    // boolean form and cast again; for example "3,5" for a Double becomes "3.5". A
                    // second failure reaches the outer catch.
                    writeValue = ReSerializeData(writeValue, readDataType);
                    writeValue = TypeUtils.Cast(writeValue, readDataType);
                }

                // The comparison uses the untrimmed text of newState, not the converted
                // writeValue, against the text of the value just read.
                if (currentState == null || currentState.ToString() != newState.ToString()) // Only change on change
                {
                    DataValue value = new DataValue
                    {
                        Value = writeValue,
                    };
                    List<WriteValue> writeValues = new List<WriteValue>
                    {
                        new WriteValue
                        {
                            NodeId = nodeToBeWritten,
                            AttributeId = Attributes.Value,
                            Value = value
                        }
                    };
                    // Only one WriteValue is sent, so index 0 holds the only status result.
                    var ret = session.Write(writeValues);
                    if(StatusCode.IsGood(ret[0]))
                    {
                        // The dynamic LastSetTimestamp is stamped only for tags of this one entity
                        // type. Other tag types are left untouched.
                        if (tag.EntityTypeID == new Guid("e577932f-5a6d-46b9-880b-e2d3ae5e47b7"))
                        {
                            ((dynamic)tag).LastSetTimestamp = RSDateTime.Now;
                        }
                        
                        return newState.ToString();
                        
                    }
                    else
                    {
                        // A bad write status is turned into an exception, so the outer catch logs
                        // it and returns its message.
                        throw new System.Exception(ret[0].ToString());
                    }
                    
                
                }

                return currentState.ToString();

            }
            catch (Exception e)
            {
                _environment.Log.UnhandledException("Exception on writing value in OPC-UA on " + tag.Caption, e, LogSection);
                return e.Message;
            }
        }

        /// <summary>
        /// Swaps the text between the two common forms of a Double or Boolean. A Double with a
        /// comma gets dots instead; otherwise any dots become commas. A Boolean maps "True"↔"1" and
        /// "False"↔"0". Any other type, or text that matches none of these, is returned unchanged,
        /// so the second cast fails the same way.
        /// </summary>
        private static object ReSerializeData(object writeValue, BuiltInType readDataType)
        {
            if (readDataType == BuiltInType.Double)
            {
                if (writeValue.ToString().Contains(","))
                {
                    writeValue = writeValue.ToString().Replace(",", ".");
                }
                else if (writeValue.ToString().Contains("."))
                {
                    writeValue = writeValue.ToString().Replace(".", ",");
                }

            }
            else if (readDataType == BuiltInType.Boolean)
            {
                if(writeValue.ToString() == "True")
                    writeValue = "1";
                else if (writeValue.ToString() == "False")
                    writeValue = "0";
                else if (writeValue.ToString() == "1")
                    writeValue = "True";
                else if (writeValue.ToString() == "0")
                    writeValue = "False";
            }
            return writeValue;
        }

        /// <summary>
        /// The base class is disposed first, then the session is disconnected and dropped. The
        /// session must still be set here, because Disconnect calls it directly.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Disconnect();
            session = null;
        }

        /// <summary>
        /// The clone gets the same server model object, so it starts its own background tasks and
        /// opens its own session.
        /// </summary>
        public override IIOUnit clone()
        {
            var clone = new OPCUAExpert();
            clone.InitializeOPClient(CurrentOPCServer);
            return clone;
        }
        
        /// <summary>
        /// Fixed model text. Assigned values are ignored.
        /// </summary>
        public override string UnitModel
        {
            get
            {
                return "OPCServer UA UAExpert";
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Background loop tasks. InitializeOPClient starts them only while both properties are
        /// still null.
        /// </summary>
        public Task UpdateOPCInputInformation { get; set; } = null;
        public Task DoReadInputs { get; set; } = null;

        /// <summary>
        /// Appends the server's Name and ID through dynamic access. CurrentOPCServer must expose
        /// both properties, or the runtime binder throws.
        /// </summary>
        public void LogMessage(string message)
        {
            _environment.Log.Information(message + ((dynamic)CurrentOPCServer).Name + " " + ((dynamic)CurrentOPCServer).ID.ToString(), LogSection);
        }

        public void LogException(string message, Exception ex)
        {
            _environment.Log.SevereUnhandledException(message + ((dynamic)CurrentOPCServer).Name + " " + ((dynamic)CurrentOPCServer).ID.ToString(), ex, LogSection);
        }

        public void InitializeOPClient(object currentOPCServer)
        {
            // Guards against starting the loops twice on the same instance.
            // MaxMonitoredItemsPerSubscription, set to 40 here, caps how many items
            // FindAndCreateSubscription puts into one subscription.
            if (UpdateOPCInputInformation == null && DoReadInputs == null)
            {
                CurrentOPCServer = currentOPCServer;
                MaxSubscriptions = 20;
                MaxMonitoredItemsPerSubscription = 40;

                LogMessage("Starting UpdateOPCInputInformation Thread");

                // Each loop runs until CancelExecution becomes true, so these tasks keep a worker
                // thread busy for the lifetime of the instance.
                UpdateOPCInputInformation = Task.Factory.StartNew(() => UpdateOPCInputInformationMethod());


                LogMessage("Starting Read inputs Thread");
                UpdateOPCInputInformation = Task.Factory.StartNew(() => DoReadInputsMethod());
            }
            else LogMessage("OPCClient already initialized ");
        }


        /// <summary>
        /// Each pass makes sure a session exists and then brings the cached items in line with the
        /// model. Inputs in subscription mode get monitored items. Items in other modes stay
        /// without a subscription, which is what makes DoReadInputsMethod poll them.
        /// </summary>
        private void UpdateOPCInputInformationMethod()
        {
            while (!CancelExecution)
            {
                try
                {

                    Connect();
                    if (session != null && session.ConnectionStatus == ServerConnectionStatus.Connected)
                    {
                        try
                        {
                            // Only enabled inputs are taken. Inputs that were disabled or removed
                            // drop out here and are cleaned up by the second loop below.
                            var opcInputs = ((IEnumerable<dynamic>)(RSReferenceCollectionBase)((dynamic)CurrentOPCServer).OPCServerInputs).Where(x => x.Enabled).ToList();
                            foreach (var input in opcInputs)
                            {
                                try
                                {
                                    // Subscription mode is chosen only when the input's InputMode
                                    // ID equals this fixed ID. A null InputMode means polling.
                                    bool shouldExists = input.InputMode != null && input.InputMode.ID == new Guid("d1c51e9d-e84d-494a-b579-9bb79b898eaf"); // use subscription

                                    OPCInputItem inputItem;
                                    bool isInSessionConfiguration = oPCInputItems.ContainsKey(input.ID);
                                    if (!isInSessionConfiguration)
                                    {
                                        // A new item starts with a default LastSucessfulReadDate,
                                        // so ReadValue throws "no first read done" until a poll or
                                        // data change delivers a value.
                                        inputItem = new OPCInputItem();
                                        inputItem.NodeID = ExtractNodeId(input);
                                        inputItem.OPCInput = input;
                                        inputItem.ID = input.ID;
                                        inputItem.QualityStatus = "Not initialized";
                                        inputItem.Refreshrate = input.Refreshrate;
                                        oPCInputItems.AddItem(input.ID, inputItem);
                                        if (shouldExists)
                                            RefreshSubscription(inputItem, false);
                                    }
                                    else
                                    {
                                        inputItem = oPCInputItems.GetItem(input.ID);
                                        // There are three cases for an existing item: subscribe if
                                        // it should be subscribed but has no subscription,
                                        // unsubscribe if it shouldn't be, otherwise check for
                                        // address or rate changes and for items stuck in error.
                                        if (shouldExists && inputItem.CurrentSubscription == null)
                                        {
                                            LogMessage("Subscription is missing");
                                            RefreshSubscription(inputItem, false);
                                        }
                                        else if (shouldExists == false && inputItem.CurrentSubscription != null)
                                        {
                                            LogMessage("Subscription should be removed");
                                            RefreshSubscription(inputItem, remove: true);
                                        }
                                        else
                                        {
                                            if(shouldExists)
                                            {
                                                // Check if updates to information belongs here. This is at the moment not used as the configuration is declared on creation and not a clone for each.
                                                var newNodeID = ExtractNodeId(input);
                                                int newRefreshrate = input.Refreshrate;
                                                if(inputItem.NodeID.NamespaceIndex != newNodeID.NamespaceIndex || inputItem.NodeID.ToString() != newNodeID.ToString() || inputItem.Refreshrate != newRefreshrate)
                                                {
                                                    inputItem.NodeID = newNodeID;
                                                    inputItem.Refreshrate = newRefreshrate;
                                                    LogMessage("Subscription is updated because of changes");
                                                    RefreshSubscription(inputItem, false);
                                                } else if (inputItem.InError && session.ConnectionStatus == ServerConnectionStatus.Connected && (inputItem.LastSucessfulReadDate < RSDateTime.Now.AddMinutes(-2) && lastStatusChange < RSDateTime.Now.AddMinutes(-5)))
                                                {
                                                    LogMessage("Subscription is refreshed because of stuck in error");
                                                    RefreshSubscription(inputItem, false);
                                                }
                                                
                                            }
                                        }
                                        // Check if updates to information belongs here. This is at the moment not used as the configuration is declared on creation and not a clone for each.
                                        inputItem.Refreshrate = input.Refreshrate;
                                        inputItem.NodeID = ExtractNodeId(input);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    LogException("UpdateOPCInputInformationMethod", ex);
                                }
                            }
                            // Items whose input is no longer enabled, or whose OPCInput link was
                            // cut, are unsubscribed and then dropped from the cache.
                            var oPCInputs = oPCInputItems.GetList();
                            foreach (OPCInputItem inputItem in oPCInputs)
                            {
                                if (opcInputs.FirstOrDefault(x => x.ID == inputItem.ID) == null || inputItem.OPCInput == null)
                                {
                                    RefreshSubscription(inputItem, true);
                                    oPCInputItems.RemoveItem(inputItem.ID);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogException("UpdateOPCInputInformationMethod", ex);
                        }
                        // A connected pass waits 30 seconds before the next one; a pass without a
                        // connection waits only 2 seconds, so reconnecting is retried quickly.
                        Thread.Sleep(30000);
                    }
                    else // No connection, update all inputs
                    {
                        // With no connection the error is wrapped in an exceptions. Therefore this updating method is necessary
                        try
                        {
                            // Without a session the cached items are not touched; the model inputs
                            // themselves are marked bad so the UI reflects the lost connection.
                            var opcInputs = ((IEnumerable<dynamic>)(RSReferenceCollectionBase)((dynamic)CurrentOPCServer).OPCServerInputs).Where(x => x.Enabled).ToList();
                            foreach (dynamic opcInput in opcInputs)
                            {
                                opcInput.Errormessage = "Connection lost to OPC-Server";
                                opcInput.Quality = "Bad";
                            }
                        }
                        catch (Exception ex)
                        {
                            LogException("Error while setting no connection on inputs", ex);
                        }
                        Thread.Sleep(2000);
                    }
                }
                catch (Exception ex)
                {

                    LogException("UpdateOPCInputInformationMethod", ex);
                    Thread.Sleep(2000);

                }
            }
        }

        /// <summary>
        /// Polls items without a subscription. An item in error is retried 10 seconds after its
        /// last attempt; a healthy item is read once Refreshrate milliseconds have passed since its
        /// last good read. Example: Refreshrate 1000 and last good read at 12:00:00.000 make it due
        /// after 12:00:01.000. Items never read yet are due at once.
        /// </summary>
        private void DoReadInputsMethod()
        {
            while (!CancelExecution)
            {

                try
                {
                    if (Connected)
                    {
                        var now = RSDateTime.Now;
                        var opcInputs = oPCInputItems.GetList().Where(x => x.CurrentSubscription == null
                            && ((x.InError && x.LastReadDateAttempt.AddSeconds(10) < now)
                                || (!x.InError && x.LastSucessfulReadDate.AddMilliseconds(x.Refreshrate) < now))).ToList();
                        if (opcInputs.Count > 0)
                        {
                            LogMessage("DoReadInputs reading " + opcInputs.Count.ToString() + " inputs");
                            // The oldest attempts go first, and at most MaxReadAmount items go
                            // into one server call, so one pass never sends more than 50 nodes.
                            Read(opcInputs.OrderBy(x => x.LastReadDateAttempt).Take(MaxReadAmount).ToList());
                        }
                    }
                    else
                    {
                        Thread.Sleep(10000);
                    }
                }
                catch (Exception ex)
                {

                    LogException("DoReadInputs", ex);
                }

                // This pause applies on every pass, on top of the 10-second wait while
                // disconnected.
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// Subscriptions on the current session that can be reused by inputs with the same
        /// interval. DisposeSession clears the list, and the status handler prunes it.
        /// </summary>
        private List<Subscription> activeSubscriptions = new List<Subscription>();
        public int MaxReadAmount = 50;
        public int MaxSubscriptions { get; set; }
        public int MaxMonitoredItemsPerSubscription { get; set; }
        /// <summary>
        /// Filled only by UpdateReadDate.
        /// </summary>
        private ThreadsafeGenericGuidDictionary<DateTime> lastReadDate = new ThreadsafeGenericGuidDictionary<DateTime>();

        /// <summary>
        /// Handles three cases. A new subscription is created only after a direct read succeeds. An
        /// item that already has a subscription is removed and added again, so a changed
        /// Refreshrate lands in a matching subscription. Remove only deletes the monitored item.
        /// </summary>
        public void RefreshSubscription(OPCInputItem inputItem, bool remove)
        {
            LogMessage("Updating subscription on input " + inputItem.OPCInput.Name);

            try
            {
                if (remove == false && inputItem.CurrentSubscription == null)
                {

                    // The direct read throws on a bad status. The catch below then stores the
                    // message, and the item stays without a subscription.
                    if (VerifyWorkingInput(inputItem))
                    {
                        var subscriptionToUse = FindAndCreateSubscription(inputItem);

                        AddToSubscription(inputItem, subscriptionToUse);
                    }
                }
                else if (remove == false && inputItem.CurrentSubscription != null)
                {
                    DeleteFromSubscription(inputItem);

                    var subscriptionToUse = FindAndCreateSubscription(inputItem);

                    AddToSubscription(inputItem, subscriptionToUse);
                }
                else
                {
                    DeleteFromSubscription(inputItem);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and kept in ErrorMessage on the item instead of being thrown
                // back into the reconcile loop.
                LogException("Updating subscription on input " + inputItem.OPCInput.Name, ex);
                inputItem.ErrorMessage = ex.Message;
            }

        }

        private bool VerifyWorkingInput(OPCInputItem inputItem)
        {
            Read(inputItem.OPCInput);
            if (!inputItem.InError)
                return true;
            return false;
        }

        /// <summary>
        /// Matches monitored items by reference to this OPCInputItem through UserData, deletes them
        /// on the server, and detaches the item. CurrentSubscription must not be null here.
        /// </summary>
        private static void DeleteFromSubscription(OPCInputItem inputItem)
        {
            List<MonitoredItem> monitoredItemsToCancel = inputItem.CurrentSubscription.MonitoredItems.Where(x => x.UserData == inputItem).ToList();
            if (monitoredItemsToCancel.Count > 0)
                inputItem.CurrentSubscription.DeleteMonitoredItems(monitoredItemsToCancel);
            inputItem.CurrentSubscription = null;
        }

        /// <summary>
        /// Reuses the first active subscription whose current, server-reported publishing interval
        /// equals the item's Refreshrate and that holds fewer than MaxMonitoredItemsPerSubscription
        /// items. Otherwise it creates a new subscription with the requested interval, hooks both
        /// events and creates it on the server. Example: an item with rate 500 and only a 1000 ms
        /// subscription gets a new subscription.
        /// </summary>
        private Subscription FindAndCreateSubscription(OPCInputItem inputItem)
        {
            Subscription subscriptionToUse = null;
            foreach (var subscription in activeSubscriptions)
            {
                if (subscription.CurrentPublishingInterval == inputItem.Refreshrate && subscription.MonitoredItems.Count() < MaxMonitoredItemsPerSubscription)
                {
                    subscriptionToUse = subscription;
                    break;
                }
            }
            if (subscriptionToUse == null)
            {
                subscriptionToUse = new Subscription(session);
                activeSubscriptions.Add(subscriptionToUse);
                subscriptionToUse.PublishingEnabled = true;
                subscriptionToUse.PublishingInterval = inputItem.Refreshrate;
                subscriptionToUse.DataChanged += SubscriptionToUse_DataChanged;
                subscriptionToUse.StatusChanged += SubscriptionToUse_StatusChanged;
                subscriptionToUse.Create();
            }

            return subscriptionToUse;
        }

        /// <summary>
        /// On Suspended or Disposed the subscription is dropped, and each of its items is detached.
        /// The next reconcile pass then sees "Subscription is missing" and subscribes them again.
        /// </summary>
        private void SubscriptionToUse_StatusChanged(Subscription subscription, SubscriptionStatusChangedEventArgs e)
        {
            if(subscription.ConnectionStatus == SubscriptionConnectionStatus.Suspended || subscription.ConnectionStatus == SubscriptionConnectionStatus.Disposed)
            {
                activeSubscriptions.Remove(subscription);
                var itemsInBadState = oPCInputItems.GetList().Where(x => x.CurrentSubscription == subscription).ToList();
                foreach(var item in itemsInBadState)
                {
                    DeleteFromSubscription(item);
                }
            }
        }

        /// <summary>
        /// Adds one monitored item that carries the OPCInputItem as UserData, which lets data
        /// change callbacks find their item. The result statuses follow the order of the request
        /// list. CurrentSubscription is set even when creation returns a bad status, so such an
        /// item is only retried by the stuck-in-error check.
        /// </summary>
        private static void AddToSubscription(OPCInputItem inputItem, Subscription subscriptionToUse)
        {
            var monitoredItemsToAdd = new List<MonitoredItem>();
            monitoredItemsToAdd.Add(new DataMonitoredItem(inputItem.NodeID) { UserData = inputItem });

            var monitoredItemsCreated = subscriptionToUse.CreateMonitoredItems(monitoredItemsToAdd);
            inputItem.CurrentSubscription = subscriptionToUse;
            for (int i = 0; i < monitoredItemsCreated.Count; i++)
            {
                var opcInputItem = monitoredItemsToAdd[i].UserData as OPCInputItem;
                if (opcInputItem != null)
                {
                    if (StatusCode.IsBad(monitoredItemsCreated[i]))
                    {
                        opcInputItem.ErrorMessage = monitoredItemsCreated[i].Message;
                        opcInputItem.QualityStatus = "Bad";
                        opcInputItem.InError = true;
                    }
                    else
                    {
                        opcInputItem.ErrorMessage = "";
                        opcInputItem.QualityStatus = "Good";
                        opcInputItem.InError = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the SDK's callback thread. A good value is stored as text with a timestamp. A
        /// bad status flags the item and keeps the last value.
        /// </summary>
        private void SubscriptionToUse_DataChanged(Subscription subscription, DataChangedEventArgs e)
        {

            try
            {
                foreach (DataChange dataChange in e.DataChanges)
                {
                    var opcInputItem = dataChange.MonitoredItem.UserData as OPCInputItem;
                    if (opcInputItem != null)
                    {

                        if (StatusCode.IsGood(dataChange.Value.StatusCode))
                        {
                            opcInputItem.Value = dataChange.Value.WrappedValue.ToString();
                            opcInputItem.LastSucessfulReadDate = RSDateTime.Now;
                            opcInputItem.QualityStatus = "Good";
                            opcInputItem.InError = false;
                        }
                        else
                        {
                            opcInputItem.InError = true;
                            opcInputItem.QualityStatus = dataChange.Value.StatusCode.ToString();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException("SubscriptionToUse_DataChanged " + subscription.ToString(), ex);
            }
        }
        /// <summary>
        /// Never contacts the server; it answers from the cached item and copies its quality onto
        /// the model input. A good item with at least one read returns its text, and an empty
        /// string if its value is null. Every other state throws with a message describing it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override string ReadValue(object oPCInput)
        {
            OPCInputItem opcInputItem = oPCInputItems.GetItem(((dynamic)oPCInput).ID);
            if (opcInputItem != null && !opcInputItem.InError && opcInputItem.LastSucessfulReadDate != default(DateTime))
            {
                ((dynamic)oPCInput).Quality = opcInputItem.QualityStatus;
                return opcInputItem.Value != null ? opcInputItem.Value.ToString() : "";
            }
            else if (opcInputItem != null && !opcInputItem.InError && opcInputItem.LastSucessfulReadDate == default(DateTime))
            {
                ((dynamic)oPCInput).Quality = "N/A";
                throw new Exception("Input initialized in server but no first read done");
            }
            else if (opcInputItem != null && (opcInputItem.InError))
            {
                ((dynamic)oPCInput).Quality = opcInputItem.QualityStatus;
                throw new Exception(opcInputItem.ErrorMessage + (opcInputItem.CurrentSubscription != null ? " Subscription status = " + opcInputItem.CurrentSubscription.ConnectionStatus.ToString() : " No active subscription"));
            }
            else
            {
                ((dynamic)oPCInput).Quality = "N/A";
                throw new Exception("Input not initialized in server");
            }


        }

        /// <summary>
        /// Records the current time under the given ID, replacing any earlier entry via AddItem.
        /// </summary>
        public void UpdateReadDate(Guid id)
        {
            lastReadDate.AddItem(id, RSDateTime.Now);
        }

        /// <summary>
        /// Browses from the fixed numeric node 84 in namespace 0 and turns the result into folders.
        /// Errors are logged, and an empty list is returned instead.
        /// </summary>
        public override List<OPCTagFolder> GetOPCTagFolders()
        {
            var opcTagFolders = new List<OPCTagFolder>();
            try
            {
                var tagFolders = GetNodeInformationTree(new NodeId(84u));

                opcTagFolders.AddRange(CreateOPCTagFolders(tagFolders, null));
            }
            catch (Exception ex)
            {
                this.LogException("Error when reading OPC tags", ex);
            }
            return opcTagFolders;
        }

        /// <summary>
        /// Only Object nodes become folders, with their Variable children as tags and their Object
        /// children handled recursively. A folder is kept only if it has at least one tag or kept
        /// subfolder, so branches without variables disappear.
        /// </summary>
        private List<OPCTagFolder> CreateOPCTagFolders(List<ReferenceHierarchyItem> items, OPCTagFolder parent)
        {
            List<OPCTagFolder> opcTagFolders = new List<OPCTagFolder>();

            foreach (var item in items)
            {
                if (item.Node.NodeClass == NodeClass.Object)
                {
                    var folder = new OPCTagFolder();
                    folder.Name = item.Node.DisplayName.ToString();
                    var tags = item.SubNodes.Where(x => x.Node.NodeClass == NodeClass.Variable).ToList();
                    var folders = item.SubNodes.Where(x => x.Node.NodeClass == NodeClass.Object).ToList();
                    folder.Tags = CreateOPCTags(tags, folder);
                    folder.Folders = CreateOPCTagFolders(folders, folder);


                    if (folder.Tags.Count > 0 || folder.Folders.Count > 0)
                        opcTagFolders.Add(folder);
                }

            }
            return opcTagFolders;
        }

        /// <summary>
        /// Builds addresses in the "nsu=&lt;namespace uri&gt;;s=&lt;id&gt;" or ";i=&lt;id&gt;" form
        /// that ExtractNodeId parses back. Every identifier type other than String gets "i=".
        /// Example: string id "Line1.Temp" in a namespace with URI U gives "nsu=U;s=Line1.Temp".
        /// </summary>
        private List<OPCTag> CreateOPCTags(List<ReferenceHierarchyItem> tags, OPCTagFolder folder)
        {
            List<OPCTag> opcTags = new List<OPCTag>();
            foreach (var tag in tags)
            {
                OPCTag opcTag = new OPCTag();
                opcTag.Name = tag.Node.DisplayName.ToString();
                opcTag.DataType = tag.Node.TypeDefinition.ToString();
                string nameSpace = NameSpaces[tag.Node.NodeId.NamespaceIndex];

                string identifierType = "";
                if (tag.Node.NodeId.IdType == IdType.String)
                {
                    identifierType = "s=";
                }
                else
                {
                    identifierType = "i=";
                }
                opcTag.Adress = "nsu=" + nameSpace + ";" + identifierType + tag.Node.NodeId.Identifier.ToString();
                opcTags.Add(opcTag);
            }
            return opcTags;
        }

        /// <summary>
        /// Loaded from the session on first use. After that it changes only when ExtractNodeId
        /// reloads it.
        /// </summary>
        public NamespaceTable NameSpaces
        {
            get
            {
                if (nameSpaces == null)
                {
                    // Keep an name space table in memory, becasue we cannot communicate when reading inputs!
                    nameSpaces = session.NamespaceUris;
                    LogMessage("Initiating namespace array. " + string.Join(",", nameSpaces));

                }
                return nameSpaces;
            }
        }

        private NamespaceTable nameSpaces;

        /// <summary>
        /// One browsed reference together with its browsed children.
        /// </summary>
        private class ReferenceHierarchyItem
        {
            public ReferenceDescription Node { get; set; }
            public List<ReferenceHierarchyItem> SubNodes { get; set; } = new List<ReferenceHierarchyItem>();
        }

        /// <summary>
        /// Browses forward references including subtypes, with MaxReferencesToReturn 0, which in
        /// OPC UA means no limit per node. Only references typed as FolderType are browsed further,
        /// so other objects come back without children, and CreateOPCTagFolders then drops them as
        /// empty.
        /// </summary>
        private List<ReferenceHierarchyItem> GetNodeInformationTree(NodeId nodeId)
        {
            List<ReferenceHierarchyItem> referenceHierarchy = new List<ReferenceHierarchyItem>();
            var browseContext = new BrowseContext();
            browseContext.BrowseDirection = BrowseDirection.Forward;
            browseContext.IncludeSubtypes = true;
            browseContext.MaxReferencesToReturn = 0;

            byte[] continuationPoint = null;
            var referenceDescriptions = session.Browse(
                        nodeId,
                        browseContext,
                        new RequestSettings { OperationTimeout = 10000 },
                        out continuationPoint);


            foreach (var reference in referenceDescriptions)
            {
                ReferenceHierarchyItem item = new ReferenceHierarchyItem();
                item.Node = reference;

                if (reference.NodeId == ObjectTypeIds.FolderType)
                    continue;

                if (reference.TypeDefinition == ObjectTypeIds.FolderType)
                {
                    // The expanded node ID of the reference is resolved to a NodeId through the
                    // namespace table before recursing.
                    item.SubNodes = GetNodeInformationTree(reference.NodeId.ToNodeId(NameSpaces));
                }

                referenceHierarchy.Add(item);
            }

            return referenceHierarchy;
        }

        public override bool OPCServerStatus()
        {
            return Connected;
        }

        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private bool firstRun = true;

        private string sessionSubscriptionLock = "Test";
        private ThreadsafeGenericGuidDictionary<string> lastReadValue = new ThreadsafeGenericGuidDictionary<string>();

        /// <summary>
        /// Rebuilds a session that has stayed in a state other than Connected or Disconnected for
        /// more than 5 minutes since the last status change. Example: reconnecting since 10:00,
        /// disposed on the first pass after 10:05. It then creates a session if none exists.
        /// </summary>
        private void Connect()
        {
            if (session != null && session.ConnectionStatus != ServerConnectionStatus.Connected && session.ConnectionStatus != ServerConnectionStatus.Disconnected
                && (RSDateTime.Now - lastStatusChange).TotalMinutes > 5)
            {
                DisposeSession();
            }

            if (session == null)
            {
                // Process-wide setup with a double check: the flag is read again under the static
                // lock, so only one instance loads the license and starts the application
                // instance.
                if (!licenseAdded)
                {
                    lock (globalLockVariable)
                    {
                        if (!licenseAdded)
                        {

                            ApplicationLicenseManager.AddProcessLicenses(Assembly.GetExecutingAssembly(), "license.lic");
                            ApplicationInstance.Default.AutoCreateCertificate = true;
                            ApplicationInstance.Default.NoAutoStartService = true;
                            ApplicationInstance.Default.UntrustedCertificate += Default_UntrustedCertificate;
                            ApplicationInstance.Default.Start();
                            licenseAdded = true;
                        }
                    }
                }

                lock (sessionLock)
                {
                    // Checked again under sessionLock so only one session is created even if
                    // several threads reach this point.
                    if (session == null)
                    {
                        try
                        {
                            session = new Session(ApplicationInstance.Default);
                            session.ConnectionStatusUpdate += Session_ServerConnectionStatusUpdate;
                            session.UseDnsNameAndPortFromDiscoveryUrl = true;
                            session.AllowInsecureCredentials = true;
                            var securitySelection = SecuritySelection.None;
                            // A signed connection is used only when the model type has
                            // UseSecureConnectionOpcUA and it is true; otherwise
                            // SecuritySelection.None applies.
                            if (TypeHelper.PropertyExist(CurrentOPCServer, "UseSecureConnectionOpcUA") && CurrentOPCServer.UseSecureConnectionOpcUA)
                            {
                                securitySelection = SecuritySelection.Signed;
                            }
                            session.Connect(((dynamic)CurrentOPCServer).ServerAdress, securitySelection);

                            session.UseDnsNameAndPortFromDiscoveryUrl = true;
                            ((dynamic)CurrentOPCServer).CurrentStatus = session.ConnectionStatus.ToString() + " " + RSDateTime.Now.ToString();
                        }
                        catch (Exception ex)
                        {
                            // A failed connect marks every enabled model input bad, disposes the
                            // half-built session and rethrows, so the caller's catch logs the
                            // error and waits 2 seconds.
                            try
                            {
                                var opcInputs = ((IEnumerable<dynamic>)(RSReferenceCollectionBase)((dynamic)CurrentOPCServer).OPCServerInputs).Where(x => x.Enabled).ToList();
                                foreach (dynamic opcInput in opcInputs)
                                {
                                    opcInput.Errormessage = "Connection lost to OPC-Server";
                                    opcInput.Quality = "Bad";
                                }
                            }
                            catch (Exception ex2)
                            {
                                LogException("Error while setting no connection on inputs", ex2);
                            }
                            DisposeSession();

                            throw ex;
                        }

                    }
                }

            }
        }

        private void Default_UntrustedCertificate(object sender, UntrustedCertificateEventArgs e)
        {
            e.Accept = true;
            e.Persist = true;
        }

        /// <summary>
        /// GetAndClearList empties the item cache, so the next reconcile pass recreates every item
        /// and subscription. Each model input is marked bad and its link is cut before the session
        /// is disposed and the subscription list cleared.
        /// </summary>
        private void DisposeSession()
        {
            foreach (OPCInputItem opcInputItem in oPCInputItems.GetAndClearList())
            {
                try
                {

                    opcInputItem.CurrentSubscription = null;
                    opcInputItem.OPCInput.Errormessage = "Connection lost to OPC-Server";
                    opcInputItem.OPCInput.Quality = "Bad";
                    opcInputItem.OPCInput = null;
                }
                catch (Exception ex2)
                {
                    LogException("Exception while removing inputs", ex2);
                }
            }
            try
            {
                session.Dispose();
                activeSubscriptions.Clear();
            }
            catch (Exception ex2)
            {
                LogException("Exception while disposing session", ex2);
            }
            session = null;
        }

        private void Disconnect()
        {
            session.Disconnect();
        }

        /// <summary>
        /// Set at construction, so the 5-minute checks in Connect and in the stuck-error test count
        /// from creation until the first status event.
        /// </summary>
        private DateTime lastStatusChange = RSDateTime.Now;

        /// <summary>
        /// Events from a previous session are ignored. Otherwise the time is recorded, and the
        /// status text is written to the model and saved.
        /// </summary>
        private void Session_ServerConnectionStatusUpdate(Session sender, ServerConnectionStatusUpdateEventArgs e)
        {
            if (session != sender)
                return;
            LogMessage("OPC Connection status changed to " + e.Status.ToString());
            lastStatusChange = RSDateTime.Now;
            ((dynamic)CurrentOPCServer).CurrentStatus = e.Status.ToString() + " " + RSDateTime.Now.ToString();
            _environment.Model.Save(this.CurrentOPCServer);
        }

        /// <summary>
        /// Stamps each item's attempt time before the call, so an item in error waits 10 seconds
        /// even if the read throws. Results follow the order of nodesToRead, so results[i] belongs
        /// to opcInputs[i].
        /// </summary>
        private void Read(List<OPCInputItem> opcInputs)
        {
            ReadValueIdCollection nodesToRead = new ReadValueIdCollection();
            foreach (OPCInputItem opcInput in opcInputs)
            {
                opcInput.LastReadDateAttempt = RSDateTime.Now;
                nodesToRead.Add(new ReadValueId
                {
                    NodeId = opcInput.NodeID,
                    AttributeId = Attributes.Value,
                    UserData = opcInput
                });
            }
            var results = session.Read(nodesToRead);
            for (int i = 0; i < results.Count; i++)
            {
                if (StatusCode.IsGood(results[i].StatusCode))
                {
                    opcInputs[i].Value = results[i].Value;
                    opcInputs[i].QualityStatus = "Good";
                    opcInputs[i].LastSucessfulReadDate = RSDateTime.Now;
                    opcInputs[i].InError = false;
                    opcInputs[i].ErrorMessage = "";
                }
                else
                {
                    opcInputs[i].QualityStatus = "Bad";
                    opcInputs[i].InError = true;
                    opcInputs[i].ErrorMessage = results[i].StatusCode.ToString();

                }
            }
        }


        /// <summary>
        /// Reads one node's value directly. Used by WriteValue and VerifyWorkingInput. A bad status
        /// throws. Quality is set to "Good" except for model objects of the one entity type that
        /// WriteValue also checks.
        /// </summary>
        private object Read(dynamic opcInput)
        {
            var nodeToRead = ExtractNodeId(opcInput);

            // Reads the initial value of the variable
            ReadValueIdCollection nodesToRead = new ReadValueIdCollection();
            nodesToRead.Add(new ReadValueId
            {
                NodeId = nodeToRead,
                AttributeId = Attributes.Value,
            });

            var result = session.Read(nodesToRead);
            object value;
            if (StatusCode.IsGood(result[0].StatusCode))
            {
                value = result[0].WrappedValue;
                if(opcInput.EntityTypeID != new Guid("e577932f-5a6d-46b9-880b-e2d3ae5e47b7"))
                {
                    opcInput.Quality = "Good";
                }
            }
            else
            {
                throw new Exception(result[0].StatusCode.ToString());
            }

            return value;

        }


        /// <summary>
        /// Reads the DataType attribute and maps its NodeId to a BuiltInType for WriteValue's cast.
        /// A bad status throws.
        /// </summary>
        private BuiltInType ReadType(dynamic opcInput)
        {
            var nodeToRead = ExtractNodeId(opcInput);

            ReadValueIdCollection nodesToRead = new ReadValueIdCollection();
            nodesToRead.Add(new ReadValueId
            {
                NodeId = nodeToRead,
                AttributeId = Attributes.DataType,
            });

            var result = session.Read(nodesToRead);
            BuiltInType value;
            if (StatusCode.IsGood(result[0].StatusCode))
            {
                value = TypeUtils.GetBuiltInType((NodeId)result[0].Value);
            }
            else
            {
                throw new Exception(result[0].StatusCode.ToString());
            }

            return value;


        }

        /// <summary>
        /// Parses "nsu=&lt;uri&gt;;...;&lt;t&gt;=&lt;id&gt;". The text after '=' in the first
        /// segment is the namespace URI, and the last segment gives the identifier type and value.
        /// Type "s" gives a string NodeId, and anything else is parsed as UInt32. Example:
        /// "nsu=urn:a;i=42" gives numeric 42 at the index of urn:a.
        /// </summary>
        private NodeId ExtractNodeId(dynamic opcInput)
        {
            var opcAddress = ((string)opcInput.OPCAdress).Split(';');
            var nameSpace = opcAddress[0].Split('=')[1];
            if (NameSpaces.Contains(nameSpace))
            {
                ushort nameSpaceIndex = Convert.ToUInt16(NameSpaces.IndexOf(nameSpace));
                var identifierType = opcAddress[opcAddress.Length - 1].Split('=')[0];
                var identifier = opcAddress[opcAddress.Length - 1].Split('=')[1];
                NodeId nodeToRead;
                if (identifierType == "s")
                    nodeToRead = new NodeId(identifier, nameSpaceIndex);
                else
                    nodeToRead = new NodeId(Convert.ToUInt32(identifier), nameSpaceIndex);

                return nodeToRead;
            }
            else
            {
                // The counter is checked before it is incremented, so the namespace table is
                // reloaded on the 1st, 101st, 201st failure and so on. Every failure still throws.
                if (nameSpaceErrorCounter % 100 == 0)
                {
                    // Reload Name Space Table
                    nameSpaces = session.NamespaceUris;
                    LogMessage("Reinitiating namespace array. " + string.Join(",", nameSpace));
                }
                nameSpaceErrorCounter++;
                throw new Exception("NameSpace " + nameSpace + " not present in server! " + string.Join(",", nameSpace));
            }
        }

        private int nameSpaceErrorCounter = 0;

        /// <summary>
        /// False whenever no session exists, so callers never touch a null session through this
        /// property.
        /// </summary>
        private bool Connected
        {
            get
            {
                return session != null ? session.ConnectionStatus == ServerConnectionStatus.Connected : false;
            }
        }

        /// <summary>
        /// Cache of runtime state per input, keyed by input ID. It is shared by both loops, the
        /// subscription callbacks and ReadValue.
        /// </summary>
        private ThreadsafeGenericGuidDictionary<OPCInputItem> oPCInputItems = new ThreadsafeGenericGuidDictionary<OPCInputItem>();
        private string sessionLock = "LOCK";
        private static string globalLockVariable = "LOCK";
        /// <summary>
        /// Static, so license loading and application start happen once per process for all
        /// instances.
        /// </summary>
        private static bool licenseAdded = false;
        private Session session = null;
    }
}
