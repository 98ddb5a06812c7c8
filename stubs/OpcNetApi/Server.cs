// Stand-in for the OPC .NET API (OpcNetApi: namespaces Opc and Opc.Da, and the COM factory in OpcCom),
// with only the members that the IO interface devices call. No OPC (COM) server can be reached here:
// Connect fails with a ConnectFailedException and calls on a server that is not connected fail with a
// NotConnectedException.
using System;

namespace Opc
{
    public class URL
    {
        public URL(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public override string ToString() => Url;
    }

    /// <summary>Creates the connection to a server for a given URL.</summary>
    public interface IFactory
    {
    }

    public class ConnectFailedException : ApplicationException
    {
        public ConnectFailedException(string message) : base(message) { }
    }

    public class NotConnectedException : ApplicationException
    {
        public NotConnectedException() : base("The server is not connected.") { }
    }
}

namespace OpcCom
{
    /// <summary>Connects to servers through COM.</summary>
    public class Factory : Opc.IFactory
    {
    }
}

namespace Opc.Da
{
    public enum serverState { unknown, running, failed, noConfig, suspended, test, commFault }

    public class ServerStatus
    {
        public serverState ServerState { get; set; }
    }

    public class ItemIdentifier
    {
        public string ItemName { get; set; }
        public string ItemPath { get; set; }
        public object ClientHandle { get; set; }
    }

    public class Item : ItemIdentifier
    {
    }

    public class ItemValue : ItemIdentifier
    {
        public object Value { get; set; }
    }

    public class ItemValueResult : ItemValue
    {
    }

    public class Server
    {
        public Server(IFactory factory, URL url)
        {
            Factory = factory;
            Url = url;
        }

        public IFactory Factory { get; }
        public URL Url { get; }

        /// <summary>A server here never gets connected.</summary>
        public bool IsConnected => false;

        public void Connect() => throw new ConnectFailedException("Cannot connect to " + Url + ": OPC (COM) servers are not available here.");

        public void Disconnect() => throw new NotConnectedException();

        public ItemValueResult[] Read(Item[] items) => throw new NotConnectedException();

        public void Write(ItemValue[] items) => throw new NotConnectedException();

        public ServerStatus GetStatus() => throw new NotConnectedException();
    }
}
