/*
 * Holds one OPC UA input's state as plain settable properties (node, subscription, last value and
 * quality, error details, read times), with no logic of its own.
 */
using System;
using System.ComponentModel;
using UnifiedAutomation.UaClient;
using UnifiedAutomation.UaBase;



namespace Component.IOInterface.Devices.OPCServer
{
    public class OPCInputItem
    {
        public Guid ID { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Typed dynamic, so member access on it is checked only at run time.
        /// </summary>
        public dynamic OPCInput { get; set; }

        public NodeId NodeID { get; set; }

        public int Refreshrate { get; set; }

        public Subscription CurrentSubscription { get; set; }

        public string QualityStatus { get; set; }

        public bool InError { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Both read dates stay DateTime.MinValue until something assigns them.
        /// </summary>
        public DateTime LastSucessfulReadDate { get; set; }


        public DateTime LastReadDateAttempt { get; set; }






    }
}
