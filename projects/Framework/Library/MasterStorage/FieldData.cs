/*
 * Holds one field's value for an entity; the value's setter limits what type is stored, and the
 * ids tie it to the entity and field definition.
 */
using System;
using System.Collections.Generic;

namespace Library.MasterStorage
{
    public class FieldData : BaseData
    {
        public Guid EntityId { get; set; }
        public Guid FieldDefinitionId { get; set; }
        public Guid DataType { get; set; }
        private object _dataValue;

        public object DataValue
        {
            get
            {
                return _dataValue;
            }
            set
            {
                // Null clears the stored value rather than being turned into text.
                if (value == null)
                {
                    _dataValue = null;
                    return;
                }

                // Strings and id lists are kept as given; any other object is stored as its
                // ToString text, so setting the int 5 makes the getter return "5".
                if (value is string || value is List<Guid>)
                    _dataValue = value;
                else
                    _dataValue = value.ToString();
            }
        }

        public bool referenceEndPoint { get; set; }
    }
}
