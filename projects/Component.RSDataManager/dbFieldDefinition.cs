/*
 * Carries one row of field metadata for dbRSSystemEntities: Guid keys (id, entityTypeId,
 * dataTypeId, endPointId), strings for captions and texts, boolean flags, an int executionType and
 * a long position. The context's OnModelCreating throws UnintentionalCodeFirstException, so Code
 * First conventions never map these properties. Their names and types must therefore match the
 * entity model that the connection string's metadata points to.
 */
using System;
	
namespace Component.RSDataManager
{
    public class dbFieldDefinition
    {
        public System.Guid id { get; set; }
        public System.Guid entityTypeId { get; set; }
        public System.Guid dataTypeId { get; set; }
        public string caption { get; set; }
        public string destinationCaption { get; set; }
        public bool isReference { get; set; }
        public bool isManyReference { get; set; }
        public bool isCaption { get; set; }
        public bool isRequired { get; set; }
        public bool isUnique { get; set; }
        public bool isCalculatedField { get; set; }
        public bool autoGenerateField { get; set; }
        public string calculationQuery { get; set; }
        public bool disabled { get; set; }
        public bool published { get; set; }
        public bool isManyReferenceEndPoint { get; set; }
        public string Category { get; set; }
        public string GuiEditor { get; set; }
        public string defaultValue { get; set; }
        public System.Guid endPointId { get; set; }
        public bool isReadOnly { get; set; }
        public string description { get; set; }
        public int executionType { get; set; }
        public bool isAction { get; set; }
        public bool isWorkFlow { get; set; }
        public bool autoGenerateFieldEndPoint { get; set; }
        public long position { get; set; }
    }
}
