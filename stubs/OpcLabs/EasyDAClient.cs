// Stand-in for the QuickOPC classic OPC Data Access client (OpcLabs.EasyOpc.DataAccess and its
// OperationModel and AddressSpace namespaces), with only the members that the IO interface devices call.
// No OPC (COM) server can be reached here: reads, writes and property reads fail with an OpcException,
// browsing finds no nodes and subscriptions never report a change.
using System;
using System.Collections.Generic;
using System.Threading;
using OpcLabs.EasyOpc.DataAccess.AddressSpace;
using OpcLabs.EasyOpc.DataAccess.OperationModel;
using OpcLabs.EasyOpc.OperationModel;

namespace OpcLabs.EasyOpc.OperationModel
{
    public class OpcException : Exception
    {
        public OpcException(string message) : base(message) { }
    }
}

namespace OpcLabs.EasyOpc.DataAccess
{
    /// <summary>OPC DA property ids, numbered as in the OPC DA specification.</summary>
    public enum DAPropertyId
    {
        Value = 2
    }

    public class DAQuality
    {
        public DAQuality(int value) { Value = value; }

        public int Value { get; }

        /// <summary>The quality bits 0xC0 give the status: 0x00 bad, 0x40 uncertain, 0xC0 good.</summary>
        public bool IsGood => (Value & 0xC0) == 0xC0;

        public override string ToString() => IsGood ? "Good" : (Value & 0xC0) == 0x40 ? "Uncertain" : "Bad";
    }

    /// <summary>A value with its quality.</summary>
    public class DAVtq
    {
        public DAVtq(object value, DAQuality quality)
        {
            Value = value;
            Quality = quality;
        }

        public object Value { get; }
        public DAQuality Quality { get; }
    }

    public class EasyDAClient
    {
        private int lastHandle;

        /// <summary>When set, the client keeps its own connections instead of sharing them in the process.</summary>
        public bool Isolated { get; set; }

        public event EasyDAItemChangedEventHandler ItemChanged;

        public DAVtq ReadItem(string machineName, string serverClass, string itemId) => throw NoServer(machineName, serverClass);

        public void WriteItemValue(string machineName, string serverClass, string itemId, object value) => throw NoServer(machineName, serverClass);

        public object GetPropertyValue(string machineName, string serverClass, string itemId, DAPropertyId propertyId) => throw NoServer(machineName, serverClass);

        /// <summary>Returns the handle of the new subscription.</summary>
        public int SubscribeItem(string machineName, string serverClass, string itemId, int updateRate, object state) => Interlocked.Increment(ref lastHandle);

        public DANodeElementCollection BrowseNodes(string machineName, string serverClass, string parentItemId, DABrowseParameters browseParameters) => new DANodeElementCollection();

        private static OpcException NoServer(string machineName, string serverClass) =>
            new OpcException("OPC server \"" + serverClass + "\" on \"" + machineName + "\" cannot be reached: OPC (COM) servers are not available here.");
    }
}

namespace OpcLabs.EasyOpc.DataAccess.OperationModel
{
    public class EasyDAItemSubscriptionArguments
    {
        public EasyDAItemSubscriptionArguments(object state)
        {
            State = state;
        }

        public object State { get; }
    }

    public class EasyDAItemChangedEventArgs : EventArgs
    {
        public EasyDAItemChangedEventArgs(EasyDAItemSubscriptionArguments arguments, DAVtq vtq)
        {
            Arguments = arguments;
            Vtq = vtq;
        }

        public EasyDAItemSubscriptionArguments Arguments { get; }
        public DAVtq Vtq { get; }
    }

    public delegate void EasyDAItemChangedEventHandler(object sender, EasyDAItemChangedEventArgs e);
}

namespace OpcLabs.EasyOpc.DataAccess.AddressSpace
{
    public class DABrowseParameters
    {
    }

    public class DANodeElement
    {
        public string ItemId { get; set; }
        public bool IsBranch { get; set; }
        public bool IsItem { get; set; }
    }

    public class DANodeElementCollection : List<DANodeElement>
    {
    }
}
