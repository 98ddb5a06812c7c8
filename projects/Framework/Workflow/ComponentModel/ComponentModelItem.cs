/*
 * Shared base for workflow components, properties and links, holding their name, description,
 * parent component and editor placement, while each subclass writes its own XML. PresentationInfo
 * stores where an item stands in the editor. Instead of returning text, it writes a nested
 * Presentation element into a writer that the item's own ToXml already has open.
 */
using System.Xml;
using ALNEVIO.RSProduction.Framework.Workflow.Helpers;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    /// <summary>
    /// Base of components, properties and links.
    /// </summary>
    abstract class ComponentModelItem : IComponentModelItem {

        public string Name { get; set; }

        public string Description { get; set; }

        public IComponent Parent { get; set; }

        /// <summary>
        /// Each item starts with its own PresentationInfo, so Presentation.ToXml in the subclasses
        /// has an object to call unless null is assigned later.
        /// </summary>
        public PresentationInfo Presentation { get; set; } = new PresentationInfo();

        public abstract string ToXml();
    }

    /// <summary>
    /// Where an item stands in the workflow editor. Written as the Presentation element that
    /// ComponentFactory.ParsePresentation reads.
    /// </summary>
    public class PresentationInfo {

        public PresentationInfo() {
            Position = new Point();
            Size = new Size();
        }

        /// <summary>
        /// Builds new Point and Size values from other's coordinates, which lets a cloned property
        /// be moved in the editor without moving its source; other must not be null.
        /// </summary>
        public PresentationInfo(PresentationInfo other) {
            Position = new Point(other.Position.X, other.Position.Y);
            Size = new Size(other.Size.Width, other.Size.Height);
            IsLocked = other.IsLocked;
            IsSystemDefined = other.IsSystemDefined;
        }

        public Point Position { get; set; }

        public Size Size { get; set; }

        public bool IsLocked { get; set; }

        public bool IsSystemDefined { get; set; }

        /// <summary>
        /// The caller must already be inside its own element, as Link and Property are, because
        /// this only adds a child element. The locked and system attributes hold True or False, as
        /// bool.ToString gives them.
        /// </summary>
        public void ToXml(XmlWriter xml) {
            xml.WriteStartElement("Presentation");
            xml.WriteStartElement("Position");
            xml.WriteAttributeString("x", Position.X.ToString());
            xml.WriteAttributeString("y", Position.Y.ToString());
            xml.WriteEndElement();
            xml.WriteStartElement("Size");
            xml.WriteAttributeString("w", Size.Width.ToString());
            xml.WriteAttributeString("h", Size.Height.ToString());
            xml.WriteEndElement();
            xml.WriteStartElement("Settings");
            xml.WriteAttributeString("locked", IsLocked.ToString());
            xml.WriteAttributeString("system", IsSystemDefined.ToString());
            xml.WriteEndElement();
            xml.WriteEndElement();
        }
    }
}
