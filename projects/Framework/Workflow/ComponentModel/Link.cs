/*
 * Link copies a source property's value to a destination property, and ExportedPropertyLink is the
 * same link marked by its type. Reference holds only a name. Because TransferValue goes through
 * Value on both sides, any custom get or set actions on either property run.
 */
using System.Text;
using ALNEVIO.RSProduction.Framework.Workflow.Helpers;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    /// <summary>
    /// Carries the value of Source to Destination. Both ends are found again by component and
    /// property name when the workflow is loaded.
    /// </summary>
    class Link : ComponentModelItem, ILink {

        public Link() {
        }

        public Link(IComponent parent, string name, string description, IProperty source, IProperty destination) {
            Parent = parent;
            Name = name;
            Description = description;
            Source = source;
            Destination = destination;
        }

        public IProperty Source { get; set; }

        public IProperty Destination { get; set; }

        /// <summary>
        /// Source.Value is read once and that same value is both traced and assigned. The trace is
        /// optional, and a null Source or Destination throws.
        /// </summary>
        public void TransferValue(ITrace trace = null) {
            var value = Source.Value;
            // Parent?.Name keeps the trace from failing for a property that has no parent, giving
            // for example "A.Out -> B.In: 5".
            trace?.Information($"{Source.Parent?.Name}.{Source.Name} -> {Destination.Parent?.Name}.{Destination.Name}: {value}");
            Destination.Value = value;
        }

        public override string ToXml() {
            StringBuilder builder = new StringBuilder();
            using (var xml = XmlHelper.GetXmlWriter(builder)) {
                xml.WriteStartElement("Link");
                // GetType gives the runtime class, so an ExportedPropertyLink records its own type
                // name through this inherited method.
                xml.WriteAttributeString("Type", GetType().FullName);
                xml.WriteAttributeString("Name", Name);
                // Unlike the trace, this line uses Parent without a null check, so both ends need
                // a parent when saved. Component and property names are the only keys written for
                // the ends.
                xml.WriteAttributeString("SourceComponent", Source.Parent.Name);
                xml.WriteAttributeString("SourceProperty", Source.Name);
                xml.WriteAttributeString("DestinationComponent", Destination.Parent.Name);
                xml.WriteAttributeString("DestinationProperty", Destination.Name);
                Presentation.ToXml(xml);
                xml.WriteEndElement();
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Adds no behaviour; only its type and interface set it apart from a plain Link.
    /// </summary>
    class ExportedPropertyLink : Link, IExportedPropertyLink {

        public ExportedPropertyLink() {
        }

        public ExportedPropertyLink(IComponent parent, string name, string description, IProperty source, IProperty destination)
            : base(parent, name, description, source, destination) {
        }
    }

    class Reference : IReference {

        public string Name { get; set; }

        public string ToXml() {
            StringBuilder builder = new StringBuilder();
            using (var xml = XmlHelper.GetXmlWriter(builder)) {
                xml.WriteStartElement("Reference");
                xml.WriteAttributeString("Name", Name);
                xml.WriteEndElement();
            }
            return builder.ToString();
        }
    }
}
