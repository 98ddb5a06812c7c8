using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Library.DataRepositoryShared.Xml;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// The definition of one entity type as the model uses it: its base type and its columns keyed
    /// by field id.
    /// </summary>
    public class RSMetaEntity : IXmlSerializable
    {
        public RSMetaEntity() { }

        /// <summary>
        /// Reads one RSMetaEntity element as written by ToXml.
        /// </summary>
        public RSMetaEntity(string xml) : this(XElement.Load(new StringReader(xml))) { }

        internal RSMetaEntity(XElement node)
        {
            MetaXml.Read(node, this);
            foreach (var column in node.Elements("RSMetaField"))
            {
                var field = new RSMetaField();
                MetaXml.Read(column, field);
                Columns[field.ID] = field;
            }
        }

        /// <summary>
        /// One RSMetaEntity element (always with an end tag) holding its columns as RSMetaField
        /// elements; the same form for every version.
        /// </summary>
        public string ToXml(long version = 1)
        {
            var node = MetaXml.Write("RSMetaEntity", this);
            foreach (var column in Columns.Values)
                node.Add(MetaXml.Write("RSMetaField", column));
            if (!node.HasElements)
                node.Add("");
            return node.ToString(SaveOptions.DisableFormatting);
        }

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

        /// <summary>
        /// The methods defined for the type (the client's data manager adds them after loading).
        /// </summary>
        public Dictionary<Guid, RSMetaMethod> Methods { get; set; }

        /// <summary>
        /// A copy with its own columns and method list, so a converter can change it freely.
        /// </summary>
        public RSMetaEntity Clone()
        {
            var clone = new RSMetaEntity(ToXml());
            clone.Methods = Methods == null ? null : new Dictionary<Guid, RSMetaMethod>(Methods);
            return clone;
        }
    }

    /// <summary>
    /// The definition of one column (field, reference or reference end point) of an entity type.
    /// </summary>
    public class RSMetaField : ALNEVIO.RSProduction.Framework.Data.Model.IRSMetaField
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

    /// <summary>
    /// Writes the simple properties of a definition as attributes and reads them back.
    /// </summary>
    static class MetaXml
    {
        static IEnumerable<PropertyInfo> Properties(object item)
        {
            return item.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
        }

        public static XElement Write(string name, object item)
        {
            var node = new XElement(name);
            foreach (var p in Properties(item))
            {
                var value = p.GetValue(item, null);
                if (value == null)
                    continue;
                if (value is List<Guid>)
                    node.SetAttributeValue(p.Name, string.Join(",", (List<Guid>)value));
                else if (value is DateTime)
                    node.SetAttributeValue(p.Name, XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind));
                else if (!(value is System.Collections.IEnumerable) || value is string)
                    node.SetAttributeValue(p.Name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            return node;
        }

        public static void Read(XElement node, object item)
        {
            foreach (var p in Properties(item))
            {
                var a = node.Attribute(p.Name);
                if (a == null)
                    continue;
                var t = p.PropertyType;
                if (t == typeof(List<Guid>))
                    p.SetValue(item, a.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList(), null);
                else if (t == typeof(Guid))
                    p.SetValue(item, Guid.Parse(a.Value), null);
                else if (t == typeof(DateTime))
                    p.SetValue(item, XmlConvert.ToDateTime(a.Value, XmlDateTimeSerializationMode.RoundtripKind), null);
                else if (t == typeof(string) || t.IsPrimitive)
                    p.SetValue(item, Convert.ChangeType(a.Value, t, System.Globalization.CultureInfo.InvariantCulture), null);
            }
        }
    }
}
