/*
 * Carries a client check-in for synchronization: the changes it has not yet seen, whether it is a
 * new client, and status events reported for earlier changes.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Library.Data
{
    public class CheckInMessageProto
    {
        [ProtoMember(1)]
        public List<ChangeBaseProto> NotSeenChanges { get; set; }

        [ProtoMember(2)]
        public bool IsNewClient { get; set; }

        [ProtoMember(3)]
        public List<ChangeUpdateProto> ChangeUpdates { get; set; }      
    }

    /// <summary>
    /// One event about a change, where EventType is an integer code and Message is free text.
    /// </summary>
    public class ChangeUpdateProto
    {
        [ProtoMember(1)]
        public Guid ChangeID { get; set; }

        [ProtoMember(2)]
        public int EventType { get; set; }

        [ProtoMember(3)]
        public DateTime EventDate { get; set; }

        [ProtoMember(4)]
        public string Message { get; set; }
    }
}
