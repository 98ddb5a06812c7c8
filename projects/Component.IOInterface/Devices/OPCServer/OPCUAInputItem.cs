using System;
using UnifiedAutomation.UaClient;
using UnifiedAutomation.UaBase;

namespace Component.IOInterface.Devices.OPCServer
{
    public partial class OPCUAInputItem
    {
        OPCUA opcInstance;
        DateTime lastChecked,lastUpdated,lastStatusChange;
        bool firstRead = true;

        /// <summary>
        /// OPCInput and NodeID are not set here, so callers must assign them before reading
        /// QualityStatus, ErrorMessage, IsSubscription or Enabled.
        /// </summary>
        public OPCUAInputItem(OPCUA opcInstance)
        {
            this.opcInstance = opcInstance;
        }

        /// <summary>
        /// Object to Define Inputs of OPCServer
        /// </summary>
        public dynamic OPCInput { get; set; }

        /// <summary>
        /// NodeID of the OPC UA item
        /// </summary>
        public NodeId NodeID
        {
            get; set;
        }

        /// <summary>
        /// Refreshrate of the cyclic task to read a passive variable
        /// </summary>
        public int Refreshrate
        {
            get;set;
        }
        /// <summary>
        /// Current Subscription
        /// </summary>
        public Subscription CurrentSubscription
        {
            get;
            set;
        }

        /// <summary>
        /// Quality of OPC Item
        /// </summary>
        string QualityStatus
        {
            // OPCInput is dynamic, so a missing Quality member fails only at run time, and this
            // throws if OPCInput is still null.
            get => OPCInput.Quality; 
            set => OPCInput.Quality = value; 
        }

        public bool InError
        {
            get;set;
        }

        string ErrorMessage
        {
            get => OPCInput.Errormessage; 
            set => OPCInput.Errormessage = value; 
        }

        /// <summary>
        /// Opc input is an Subscription.
        /// </summary>
        public bool IsSubscription
        {
            // Only the subscription input mode, matched by this fixed Guid, counts as subscribed;
            // a null InputMode or any other mode ID yields false.
            get => OPCInput.InputMode != null && OPCInput.InputMode.ID == new Guid("d1c51e9d-e84d-494a-b579-9bb79b898eaf");
        }

        /// <summary>
        /// Opc input is enabled.
        /// </summary>
        public bool Enabled
        {
            // Unlike InError, this state lives on OPCInput and cannot be set through this item.
            get =>  OPCInput.Enabled;
        }
    }
}
