/*
 * Compact protobuf form of an entity, with its values as a string array and its references as a
 * jagged GUID array.
 */
using System;
using ProtoBuf;

namespace Library.Data
{
    [ProtoContract]
    public class RSProtoEntity
    {
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public Guid EntityTypeId { get; set; }

        [ProtoMember(3)]
        public string[] Values { get; set; }

        [ProtoMember(4)]
        public Guid[][] ReferenceValues { get; set; }
    }
}
