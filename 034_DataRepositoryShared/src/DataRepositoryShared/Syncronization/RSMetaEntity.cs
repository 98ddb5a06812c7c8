using System;
using System.Collections.Generic;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// The definition of one entity type as the model uses it: its base type and its columns keyed
    /// by field id.
    /// </summary>
    public class RSMetaEntity
    {
        public Guid ID { get; set; }
        public Guid BaseTypeID { get; set; }
        public string Caption { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public bool Disabled { get; set; }
        public bool Published { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsDimension { get; set; }
        public Guid Source { get; set; }

        /// <summary>
        /// The installation that defined the type, read under this name by the converters.
        /// </summary>
        public Guid DataSource { get { return Source; } }

        public List<Guid> PluginDependencies { get; set; } = new List<Guid>();
        public Dictionary<Guid, RSMetaField> Columns { get; set; } = new Dictionary<Guid, RSMetaField>();
    }

    /// <summary>
    /// The definition of one column (field, reference or reference end point) of an entity type.
    /// </summary>
    public class RSMetaField
    {
        public Guid ID { get; set; }
        public string Caption { get; set; }
        public Guid DataType { get; set; }
        public Guid ReferenceEndpointID { get; set; }
        public bool IsCaption { get; set; }
        public bool IsReference { get; set; }
        public bool IsBaseReference { get; set; }
        public bool ManyReference { get; set; }
        public bool CanBeExcluded { get; set; }
        public bool Required { get; set; }
        public bool Unique { get; set; }
        public bool IsCalculated { get; set; }
        public string CalculationQuery { get; set; }
        public bool IsAction { get; set; }
        public bool IsWorkFlow { get; set; }
        public bool AutoGenerateField { get; set; }
        public bool AutoGenerateFieldEndPoint { get; set; }
        public string Category { get; set; }
        public string GuiEditor { get; set; }
        public string DefaultValue { get; set; }
        public string Description { get; set; }
        public int ExecutionType { get; set; }
        public long Order { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public bool Published { get; set; }
        public bool IsReadOnly { get; set; }
        public bool Disabled { get; set; }
        public Guid Source { get; set; }
        public List<Guid> PluginDependencies { get; set; } = new List<Guid>();
    }
}
