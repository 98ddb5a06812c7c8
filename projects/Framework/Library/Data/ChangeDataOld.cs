/*
 * Holds one change as public fields naming field, entity instance, type and source, with an
 * untyped NewValue and an integer status.
 */
using System;

namespace Library.Data
{
    public class ChangeDataOld
    {
        public Guid Id;
        public Guid FieldID;
        public Guid EntityInstanceID;
        public Guid EntityTypeID;
        public Guid Source;
        public DateTime ChangeDate;
        public object NewValue;
        public int status;
        public bool SaveConfirmed;
    }
}
