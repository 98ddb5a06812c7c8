/*
 * Round-trips an RSEntity through its XML form, with ToXml writing and the constructor reading,
 * both given the same 2. The entity carries one field holding a long and one holding a list of
 * referenced Guids. The ids are expected to survive, the number to come back as the string "5",
 * and the reference list as equal Guids.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;
using Xunit;

namespace Tests
{
    public class DataRepositorySharedTests
    {
        [Fact]
        public void EntityXmlRoundTripKeepsValuesAndReferences()
        {
            var valueField = Guid.NewGuid();
            var refField = Guid.NewGuid();
            var target = Guid.NewGuid();
            var entity = new RSEntity { Id = Guid.NewGuid(), BaseTypeId = Guid.NewGuid(), EntityTypeId = Guid.NewGuid() };
            // FieldData is keyed by the field definition id, and each field repeats that same id.
            entity.FieldData.Add(valueField, new RSField { FieldDefinitionId = valueField, DataValue = 5L });
            entity.FieldData.Add(refField, new RSField { FieldDefinitionId = refField, DataValue = new List<Guid> { target } });

            var copy = new RSEntity(entity.ToXml(2), 2);

            Assert.Equal(entity.Id, copy.Id);
            Assert.Equal(entity.EntityTypeId, copy.EntityTypeId);
            Assert.Equal("5", copy.FieldData[valueField].DataValue);
            Assert.Equal(new List<Guid> { target }, copy.FieldData[refField].DataValue);
        }
    }
}
