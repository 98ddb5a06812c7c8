/*
 * Holds fixed Guid identifiers, built once when the static class is first used, naming an OPC
 * server and its input and output kinds.
 */
using System;

namespace Component.IOInterface.Devices.OPCServer
{
    public static class OPCTypes
    {        
        public static Guid   OPCServer                  = new Guid("5703c411-1363-4a7c-9465-ddef29a83219");

        /// <summary>
        /// The five input kinds below each carry a different Guid, so comparing against one never
        /// matches another.
        /// </summary>
        public static Guid   OPCValueInput              = new Guid("73b9e8db-75c1-48ae-b04d-baada308f815");
        public static Guid   OPCCounterEventInput       = new Guid("c9fe2f13-d5a1-48b0-81f5-b542a0a7ce40");
        public static Guid   OPCBoolInput               = new Guid("60249382-9d0f-4fc3-9b92-17361df9dc24");
        public static Guid   OPCBoolInput16Bit          = new Guid("fd8d755f-3cc7-47b3-92a9-042463ae3989");
        public static Guid   OPCBoolInput8Bit           = new Guid("adc9d05c-ec69-46b3-821f-9ec222f8b1be");

        /// <summary>
        /// The single output kind defined here.
        /// </summary>
        public static Guid   OPCBoolOutput              = new Guid("e577932f-5a6d-46b9-880b-e2d3ae5e47b7");
    }
}
