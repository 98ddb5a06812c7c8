/*
 * Immutable snapshot of one machine's reported state, filled once through the constructor and
 * exposed only through getters.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace PriroRia.Data
{
    public class ButlerStatus : IButlerStatus
    {
        /// <summary>
        /// Takes the id first but assigns it last. All values are stored exactly as passed, with no
        /// validation or null checks, and LastContact stays the caller's string without any date
        /// parsing.
        /// </summary>
        public ButlerStatus(Guid id, string computername, string installation, string ip4Address, string lastcontact, string terminalType, string version,bool watchdogIsActive)
        {
            ComputerName = computername;
            Installation = installation;
            IP4Address = ip4Address;
            TerminalType = terminalType;
            LastContact = lastcontact;
            Version = version;
            WatchdogIsActive = watchdogIsActive;
            ID = id;
        }

        [DataMember]
        public Guid ID { get; }

        [DataMember]
        public string ComputerName { get; }

        [DataMember]
        public string Installation { get; }

        [DataMember]
        public string IP4Address { get; }

        [DataMember]
        public string LastContact { get; }

        [DataMember]
        public string TerminalType { get; }

        [DataMember]
        public string Version { get; }

        [DataMember]
        public bool WatchdogIsActive { get; }
    }
}
