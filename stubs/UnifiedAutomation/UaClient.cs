// Stand-in for the UnifiedAutomation OPC UA .NET SDK client library (namespace UnifiedAutomation.UaClient):
// session, subscription and monitored items, with only the members that the IO interface devices call.
// No OPC UA server can be reached here: Connect fails with a StatusException (BadCommunicationError)
// and every service call on a session that is not connected fails with BadNotConnected.
using System;
using System.Collections.Generic;
using UnifiedAutomation.UaBase;

namespace UnifiedAutomation.UaClient
{
    public enum ServerConnectionStatus { Disconnected, Connecting, Connected, ConnectionWarningWatchdogTimeout, ConnectionErrorClientReconnect, SessionAutomaticallyRecreated }

    public enum SubscriptionConnectionStatus { Created, Suspended, Disposed }

    public enum SecuritySelection { None, BestAvailable, Signed, SignedAndEncrypted }

    public class ApplicationInstance : ApplicationInstanceBase
    {
        public static new ApplicationInstance Default { get; } = new ApplicationInstance();

        public bool NoAutoStartService { get; set; }
    }

    public class BrowseContext
    {
        public BrowseDirection BrowseDirection { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint MaxReferencesToReturn { get; set; }
    }

    public class ServerConnectionStatusUpdateEventArgs : EventArgs
    {
        public ServerConnectionStatusUpdateEventArgs(ServerConnectionStatus status) { Status = status; }
        public ServerConnectionStatus Status { get; }
    }

    public delegate void ServerConnectionStatusUpdateEventHandler(Session sender, ServerConnectionStatusUpdateEventArgs e);

    public class Session : IDisposable
    {
        public Session(ApplicationInstanceBase application)
        {
            Application = application;
        }

        public ApplicationInstanceBase Application { get; }
        /// <summary>A session here never gets connected.</summary>
        public ServerConnectionStatus ConnectionStatus { get; } = ServerConnectionStatus.Disconnected;
        public bool UseDnsNameAndPortFromDiscoveryUrl { get; set; }
        public bool AllowInsecureCredentials { get; set; }
        public bool DisableEndpointValidation { get; set; }
        public UserIdentity UserIdentity { get; set; }
        public NamespaceTable NamespaceUris { get; } = new NamespaceTable();

        /// <summary>
        /// Never raised in this stub, whereas the SDK raises it as the session's connection state
        /// changes.
        /// </summary>
        public event ServerConnectionStatusUpdateEventHandler ConnectionStatusUpdate;

        public void Connect(string url, SecuritySelection securitySelection)
        {
            throw new StatusException(StatusCodes.BadCommunicationError, "BadCommunicationError: no OPC UA server can be reached at " + url);
        }

        public void Disconnect()
        {
        }

        public List<DataValue> Read(ReadValueIdCollection nodesToRead) => throw NotConnected();

        public List<StatusCode> Write(List<WriteValue> nodesToWrite) => throw NotConnected();

        public List<ReferenceDescription> Browse(NodeId nodeToBrowse, BrowseContext context, RequestSettings settings, out byte[] continuationPoint) => throw NotConnected();

        public void Dispose()
        {
            Disconnect();
        }

        internal static StatusException NotConnected() => new StatusException(StatusCodes.BadNotConnected, "BadNotConnected: the session is not connected");
    }

    public class MonitoredItem
    {
        public object UserData { get; set; }
    }

    public class DataMonitoredItem : MonitoredItem
    {
        public DataMonitoredItem(NodeId nodeId) { NodeId = nodeId; }
        public NodeId NodeId { get; }
    }

    public class DataChange
    {
        public MonitoredItem MonitoredItem { get; set; }
        public DataValue Value { get; set; }
    }

    public class DataChangedEventArgs : EventArgs
    {
        public List<DataChange> DataChanges { get; } = new List<DataChange>();
    }

    public delegate void DataChangedEventHandler(Subscription subscription, DataChangedEventArgs e);

    public class SubscriptionStatusChangedEventArgs : EventArgs
    {
        public SubscriptionConnectionStatus OldStatus { get; set; }
        public SubscriptionConnectionStatus CurrentStatus { get; set; }
        public StatusCode Error { get; set; }
    }

    public delegate void SubscriptionStatusChangedEventHandler(Subscription subscription, SubscriptionStatusChangedEventArgs e);

    public class Subscription
    {
        public Subscription(Session session)
        {
            Session = session;
        }

        public Session Session { get; }

        public bool PublishingEnabled { get; set; }
        public double PublishingInterval { get; set; }
        public double CurrentPublishingInterval { get; }
        public uint SubscriptionId { get; }
        public SubscriptionConnectionStatus ConnectionStatus { get; }
        public List<MonitoredItem> MonitoredItems { get; } = new List<MonitoredItem>();

        /// <summary>
        /// Neither event is ever raised here; the SDK raises them for notifications and status
        /// changes from the server.
        /// </summary>
        public event DataChangedEventHandler DataChanged;
        public event SubscriptionStatusChangedEventHandler StatusChanged;

        public void Create() => throw Session.NotConnected();

        public List<StatusCode> CreateMonitoredItems(List<MonitoredItem> items) => throw Session.NotConnected();

        /// <summary>
        /// Only drops the items from the local list and sends nothing, whereas the SDK asks the
        /// server to delete them.
        /// </summary>
        public void DeleteMonitoredItems(List<MonitoredItem> items)
        {
            foreach (var item in items)
                MonitoredItems.Remove(item);
        }
    }
}
