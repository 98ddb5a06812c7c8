using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Workflow.Helpers;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    /// <summary>
    /// Value of a component. A custom get or set action, when present, takes the place of the
    /// stored value for Value; SetInternalValue and GetInternalValue always use the stored one.
    /// </summary>
    class Property : ComponentModelItem, IProperty {

        private object _value;

        public Property() {
        }

        /// <summary>
        /// Copy of source that belongs to parent; used when a component is cloned.
        /// </summary>
        public Property(Component parent, Property source) {
            Parent = parent;
            Name = source.Name;
            Description = source.Description;
            DataType = source.DataType;
            CanRead = source.CanRead;
            CanWrite = source.CanWrite;
            CustomGetValueAction = source.CustomGetValueAction;
            CustomSetValueAction = source.CustomSetValueAction;
            Presentation = new PresentationInfo(source.Presentation);
            _value = source._value;
        }

        public Type DataType { get; set; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        public Action<IComponent, object> CustomSetValueAction { get; set; }

        public Func<IComponent, object> CustomGetValueAction { get; set; }

        public object Value {
            get { return CustomGetValueAction != null ? CustomGetValueAction(Parent) : _value; }
            set {
                if (CustomSetValueAction != null) CustomSetValueAction(Parent, value);
                else _value = value;
            }
        }

        public void SetInternalValue(object value) {
            _value = value;
        }

        public object GetInternalValue() {
            return _value;
        }

        /// <summary>
        /// Name, DataType and Value as ComponentFactory reads them back: Value is the text that
        /// its DeSerialize turns into the value again.
        /// </summary>
        public override string ToXml() {
            StringBuilder builder = new StringBuilder();
            using (var xml = XmlHelper.GetXmlWriter(builder)) {
                xml.WriteStartElement("Property");
                xml.WriteAttributeString("Type", GetType().FullName);
                xml.WriteAttributeString("Name", Name);
                xml.WriteAttributeString("DataType", DataType?.AssemblyQualifiedName ?? "");
                xml.WriteAttributeString("Value", SerializeValue(Value));
                Presentation.ToXml(xml);
                xml.WriteEndElement();
            }
            return builder.ToString();
        }

        private static string SerializeValue(object value) {
            if (value == null) return "";
            if (value is RSPythonString script) return script.Value;
            if (value is IRSProxyItem item) return item.ID.ToString();
            if (value is IEnumerable<object> items) return string.Join(",", items.OfType<IRSProxyItem>().Select(i => i.ID));
            if (value.GetType() == typeof(object)) return "";
            return value.ToString();
        }
    }
}
