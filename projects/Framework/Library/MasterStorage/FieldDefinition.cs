/*
 * Describes one field of an entity type on top of the common BaseDefinition properties: its data
 * type, reference and end-point settings, validation flags, calculation and display texts, and an
 * ordering position.
 */
using System;

namespace Library.MasterStorage
{
    public class FieldDefinition : BaseDefinition
    {
        public Guid EntityTypeId { get; set; }
        public Guid DataTypeId { get; set; }

        public Guid EndPointId { get; set; }

        public string DestinationCaption { get; set; }

        public bool IsReference { get; set; }
        public bool ManyReference { get; set; }
        public bool ManyReferenceEndPoint { get; set; }

        public bool IsCaption { get; set; }

        public bool IsRequired { get; set; }

        public bool IsUnique { get; set; }

        public bool IsAction { get; set; }

        public bool IsWorkFlow { get; set; }
        public bool AutoGenerateField { get; set; }
        public bool IsCalculatedField { get; set; }
        /// <summary>
        /// These texts are plain settable strings with no parsing or checks in this class.
        /// </summary>
        public string Category { get; set; }
        public string GuiEditor { get; set; }
        public string CalculationQuery { get; set; }
        public string DefaultValue { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ExecutionType is a plain int with no range kept here.
        /// </summary>
        public int ExecutionType { get; set; }

        public bool AutoGenerateFieldEndPoint { get; set; }
        /// <summary>
        /// A 64-bit value, so positions beyond the int range fit.
        /// </summary>
        public long Order { get; set; }
    }
}
