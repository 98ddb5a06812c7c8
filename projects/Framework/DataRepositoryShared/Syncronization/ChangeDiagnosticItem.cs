/*
 * Summarizes one change for diagnostics: its source, target field, entity, type and date, plus
 * flags for a new entity or for an added or deleted reference.
 */
using System;

namespace DataRepositoryShared.Syncronization
{
    public class ChangeDiagnosticItem
    {
        public Guid SourceClientID { get; set; }
        public Guid FieldID { get; set; }
        public Guid EntityInstanceID { get; set; }
        public Guid EntityTypeID { get; set; }
        public DateTime ChangeDate { get; set; }
		public bool NewEntity { get; set; }
		public bool ReferenceAdded { get; set; }
		public bool ReferenceDeleted { get; set; }
	}
}
