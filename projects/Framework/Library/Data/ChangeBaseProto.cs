/*
 * Defines the protobuf change messages used in synchronization: a base change with its id, entity
 * instance and date, and four subclasses for field values, references, deletions and new entities,
 * each numbering its own members from tag 4 onward.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Library.Data
{
    /// <summary>
    /// KnownType names the four subclasses so a data contract serializer accepts them wherever a
    /// ChangeBaseProto is declared.
    /// </summary>
    [KnownType(typeof(ChangeBaseProtoField))]
    [KnownType(typeof(ChangeBaseProtoReference))]
    [KnownType(typeof(ChangeBaseProtoDelete))]
    [KnownType(typeof(ChangeBaseProtoNewEntity))]
    public class ChangeBaseProto
    {
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public Guid EntityInstanceID { get; set; }

        [ProtoMember(3)]
        public DateTime ChangeDate { get; set; }
    }

    public class ChangeBaseProtoDelete : ChangeBaseProto
    {
        [ProtoMember(4)]
        public RSProtoEntity NewEntity { get; set; }
    }

    public class ChangeBaseProtoField : ChangeBaseProto
    {
        [ProtoMember(4)]
        public Guid FieldID { get; set; }

        [ProtoMember(5)]
        public string Value { get; set; }
    }

    /// <summary>
    /// A reference change names the field, the referenced id and an Add flag.
    /// </summary>
    public class ChangeBaseProtoReference : ChangeBaseProto
    {
        [ProtoMember(4)]
        public Guid FieldID { get; set; }

        [ProtoMember(5)]
        public bool Add { get; set; }

        [ProtoMember(6)]
        public Guid ReferenceID { get; set; }
    }

    /// <summary>
    /// A new-entity change carries the entity type id together with the whole entity as an
    /// RSProtoEntity.
    /// </summary>
    public class ChangeBaseProtoNewEntity : ChangeBaseProto
    {
        [ProtoMember(4)]
        public Guid EntityTypeID { get; set; }

        [ProtoMember(5)]
        public RSProtoEntity NewEntity { get; set; }
    }
}
