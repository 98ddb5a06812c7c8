/*
 * Entity record with identity, type, source and creation data, whose field values live in a list
 * of RSField items.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;

namespace Library.Data
{
    public class RSEntityOld
    {
        public Guid Id { get; set; }
        public Guid BaseTypeId { get; set; }
        public Guid EntityTypeId { get; set; }
        public Guid Source { get; set; }
        public DateTime CreateDate { get; set; }
        public bool Disabled { get; set; }
        public Guid ChangeID { get; set; }
        /// <summary>
        /// A public field that starts as an empty list, so values can be added without a null
        /// check.
        /// </summary>
        public List<RSField> FieldData = new List<RSField>();  //Container for the dataobject
    }
}
