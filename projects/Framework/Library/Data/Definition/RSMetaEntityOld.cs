/*
 * Defines entity and field metadata shapes on top of the definition base classes, where an entity
 * definition carries its field definitions as a list and a field definition adds type, reference
 * and display flags.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared.Syncronization;

namespace Library.Data.Definition
{
    public class RSMetaEntityOld : EntityDefinition
    {
        /// <summary>
        /// The list holds RSMetaField items from the synchronization namespace, not RSMetaFieldOld.
        /// </summary>
        public List<RSMetaField> FieldDefinitions { get; set; }

    }

    /// <summary>
    /// Inherits id, caption, dates, published and read-only flags and plugin dependencies from
    /// BaseDefinition.
    /// </summary>
    public class RSMetaFieldOld : BaseDefinition
    {
        public Guid DataTypeId { get; set; }
        public Guid EndPointFieldId { get; set; }
        public bool IsReference { get; set; }
        public bool IsBaseReference { get; set; }
        public bool ManyReference { get; set; }
        public bool IsCaption { get; set; }
        public bool IsRequired { get; set; }
        public bool IsUnique { get; set; }
        public bool IsAction { get; set; }
        public bool IsWorkFlow { get; set; }
        public bool AutoGenerateField { get; set; }
        public bool IsCalculatedField { get; set; }
        public string CalculationQuery { get; set; }
        /// <summary>
        /// Typed object here, whereas FieldDefinition keeps its DefaultValue as a string.
        /// </summary>
        public object DefaultValue { get; set; }
        public string Category { get; set; }
        public string GuiEditor { get; set; }
        public string Description { get; set; }
        public int ExecutionType { get; set; }
        public bool AutoGenerateFieldEndPoint { get; set; }
        public long Order { get; set; }
    }
}
