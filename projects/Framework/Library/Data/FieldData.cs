/*
 * Holds one field value of an entity, identified by entity id and field definition id.
 */
using System;
using System.Collections.Generic;

namespace Library.Data
{
    public class FieldData : BaseData
    {
        private object _dataValue;

        public Guid EntityId { get; set; }
        public Guid FieldDefinitionId { get; set; }
        public Guid DataType { get; set; }
        public object DataValue
        {
            get
            {
                return _dataValue;
            }
            // Only null, strings and List<Guid> are stored as given; every other value is stored
            // as its ToString result, so an int 42 is read back as the string "42".
            set
            {
                if (value == null)
                {
                    _dataValue = null;
                    return;
                }

                if (value is string || value is List<Guid>)
                {
                    _dataValue = value;
                    return;
                }

                _dataValue = value.ToString();
            }
        }

        public bool referenceEndPoint { get; set; }
    }
}
