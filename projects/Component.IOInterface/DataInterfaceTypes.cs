/*
 * Holds fixed Guid values, one for each named kind of server, data interface, input or output, so
 * other code can tell these kinds apart by comparing Guids.
 */
using Library.Data;
using System;

namespace Component.IOInterface
{
    public static class DataInterfaceTypes
    {
      
        /// <summary>
        /// Each Guid is parsed from its literal once, when the class is first used, so every reader
        /// gets the same value for a given field.
        /// </summary>
        public static Guid RSMQTTServer = new Guid("030a5f0e-a237-4fd9-86d5-445bec26ef5e");
        public static Guid ExternalMQTTServer = new Guid("948ec5e1-7f74-46bf-85a3-3c30c360e4bb"); 
        public static Guid DataInterface = new Guid("5703c411-1363-4a7c-9465-ddef29a83219");
        public static Guid ValueInput = new Guid("73b9e8db-75c1-48ae-b04d-baada308f815");
        public static Guid CounterEventInput = new Guid("c9fe2f13-d5a1-48b0-81f5-b542a0a7ce40");        
        public static Guid BoolInput = new Guid("60249382-9d0f-4fc3-9b92-17361df9dc24");
        /// <summary>
        /// The three Bool input fields have distinct Guids, so each counts as a separate kind in
        /// any comparison.
        /// </summary>
        public static Guid BoolInput16Bit = new Guid("fd8d755f-3cc7-47b3-92a9-042463ae3989");
        public static Guid BoolInput8Bit = new Guid("adc9d05c-ec69-46b3-821f-9ec222f8b1be");
        public static Guid BoolOutput = new Guid("e577932f-5a6d-46b9-880b-e2d3ae5e47b7");
       }
}
