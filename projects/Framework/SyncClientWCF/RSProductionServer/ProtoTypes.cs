/*
 * Declares the data contracts for change records exchanged with the hub. ChangeBaseProto is the
 * base of four kinds of change, and CheckInMessageProto bundles changes and change updates for a
 * check-in answer. The members carry no Name or Order, so element names come from the property
 * names, and renaming a property changes the wire format.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

// The service reference's copies of the wire types Library.Data.RSProtoEntity, ChangeBaseProto and
// its kinds, CheckInMessageProto and ChangeUpdateProto: the same data contracts, with lists where
// the service has arrays.
namespace SyncClientWCF.RSProductionServer
{
    /// <summary>
    /// With no Order given, the serializer writes members alphabetically: EntityTypeId, Id,
    /// ReferenceValues, Values.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class RSProtoEntity
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public Guid EntityTypeId { get; set; }
        [DataMember] public List<string> Values { get; set; }
        [DataMember] public List<List<Guid>> ReferenceValues { get; set; }
    }

    /// <summary>
    /// The KnownType list lets a subtype be read wherever ChangeBaseProto is declared. A new kind
    /// of change needs its own entry here, or deserializing it fails.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    [KnownType(typeof(ChangeBaseProtoField))]
    [KnownType(typeof(ChangeBaseProtoReference))]
    [KnownType(typeof(ChangeBaseProtoDelete))]
    [KnownType(typeof(ChangeBaseProtoNewEntity))]
    public class ChangeBaseProto
    {
        [DataMember] public Guid Id { get; set; }
        [DataMember] public Guid EntityInstanceID { get; set; }
        [DataMember] public DateTime ChangeDate { get; set; }
    }

    /// <summary>
    /// The base members come first, then the derived ones, each set in alphabetical order:
    /// ChangeDate, EntityInstanceID, Id, FieldID, Value.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class ChangeBaseProtoField : ChangeBaseProto
    {
        [DataMember] public Guid FieldID { get; set; }
        [DataMember] public string Value { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class ChangeBaseProtoReference : ChangeBaseProto
    {
        [DataMember] public Guid FieldID { get; set; }
        [DataMember] public bool Add { get; set; }
        [DataMember] public Guid ReferenceID { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class ChangeBaseProtoDelete : ChangeBaseProto
    {
        [DataMember] public RSProtoEntity NewEntity { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class ChangeBaseProtoNewEntity : ChangeBaseProto
    {
        [DataMember] public Guid EntityTypeID { get; set; }
        [DataMember] public RSProtoEntity NewEntity { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class CheckInMessageProto
    {
        [DataMember] public List<ChangeBaseProto> NotSeenChanges { get; set; }
        [DataMember] public bool IsNewClient { get; set; }
        [DataMember] public List<ChangeUpdateProto> ChangeUpdates { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Library.Data")]
    public class ChangeUpdateProto
    {
        [DataMember] public Guid ChangeID { get; set; }
        [DataMember] public int EventType { get; set; }
        [DataMember] public DateTime EventDate { get; set; }
        [DataMember] public string Message { get; set; }
    }
}
