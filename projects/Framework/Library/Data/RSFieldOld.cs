using System;

namespace Library.Data
{
    /// <summary>
    /// One field value, held as an untyped object.
    /// </summary>
    public class RSFieldOld
    {
        public Guid FieldDefinitionId { get; set; }
        public Guid Source { get; set; }
        public Object DataValue { get; set; }
    }
}
