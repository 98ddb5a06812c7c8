/*
 * Models a tree of components, each holding child components, properties, links between
 * properties, dependencies and references. Deep cloning copies properties and children first, then
 * rebuilds every link by looking up the copied endpoints by component name and property name.
 * Adding a child or a property renames it with a numeric suffix so that names stay unique.
 * Serialization builds the inner XML once and hashes it with SHA-256 together with a start element
 * that has no Hash attribute. The hex result goes into Hash, and the full element, including that
 * hash, wraps the same inner XML.
 */
using ALNEVIO.RSProduction.Framework.Workflow.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    class Component : ComponentModelItem, IComponent {

        /// <summary>
        /// These lists belong to this instance and are handed out as-is by the collection
        /// properties, so outside changes to them are changes to this component.
        /// </summary>
        private List<IComponent> _components;
        private List<ILink> _links;
        private List<IDependency> _dependencies;
        private List<IProperty> _properties;
        private List<IReference> _references;

        internal Component() {

            this._components = new List<IComponent>();
            this._links = new List<ILink>();
            this._dependencies = new List<IDependency>();
            this._properties = new List<IProperty>();
            this._references = new List<IReference>();

            // New components start in Normal execution mode with tracing off.
            this.ExecutionMode = Workflow.ComponentModel.ExecutionMode.Normal;
        }

        /// <summary>
        /// The order matters: properties and child components must already be in the clone before
        /// the link loop runs, because each link endpoint is resolved by name inside the clone.
        /// </summary>
        protected void CopyComponentStructure(Component clone, IComponent parentClone) {

            clone.Name = this.Name;
            clone.Description = this.Description;
            clone.ExecutionMode = this.ExecutionMode;
            clone.TraceExecutionEnabled = this.TraceExecutionEnabled;
            // The handler is cloned with the new clone as its parent, so it is not shared with the
            // source.
            if (this.ExceptionHandler != null) clone.ExceptionHandler = (IExceptionHandler)this.ExceptionHandler.Clone(clone);
            clone.Presentation = new PresentationInfo(this.Presentation);

            clone.Parent = parentClone;

            foreach (var p in this._properties) {
                // Each property is copied with the clone as its owner; the cast means any property
                // that is not a Property object raises InvalidCastException.
                clone._properties.Add(new Property(clone, (Property)p));
            }

            foreach (var c in this._components) {
                // Children are cloned recursively and given this clone as parent, so the whole
                // subtree is copied.
                clone._components.Add(c.Clone(clone));
            }

            foreach (var l in this._links) {
                if (l.Source == null || l.Destination == null) throw new Exception("Illegal schema");

                // An exported link joins one of this component's own properties to a property of a
                // direct child. The side whose Parent is this is looked up in the clone's own
                // properties, and the other side through the child of the same name. For example,
                // a link from this.In to child "A" property "X" becomes clone.In -> cloneOfA.X.
                if (l is IExportedPropertyLink) {

                    IProperty newSrc = null;
                    IProperty newDest = null;

                    // Ownership is tested with reference equality against the source component,
                    // not the clone.
                    if (l.Source.Parent == this) {
                        newSrc = clone._properties.ByName(l.Source.Name);
                        newDest = clone.GetComponentByName(l.Destination.Parent.Name).Properties.ByName(l.Destination.Name);
                    } else if (l.Destination.Parent == this) {
                        newSrc = clone.GetComponentByName(l.Source.Parent.Name).Properties.ByName(l.Source.Name);
                        newDest = clone._properties.ByName(l.Destination.Name);
                    } else throw new Exception("Illegal schema");

                    clone._links.Add(new ExportedPropertyLink(clone, l.Name, l.Description, newSrc, newDest));
                } else {
                    IProperty newSrc = null;
                    IProperty newDest = null;
                    // GetComponentByName also matches the clone itself, so a plain link may end on
                    // one of this component's own properties.
                    newSrc = clone.GetComponentByName(l.Source.Parent.Name).Properties.ByName(l.Source.Name);
                    newDest = clone.GetComponentByName(l.Destination.Parent.Name).Properties.ByName(l.Destination.Name);

                    clone._links.Add(new Link(clone, l.Name, l.Description, newSrc, newDest));
                }
            }

            // The loop throws on the first dependency, so cloning works only while the dependency
            // list is empty.
            foreach (var d in this._dependencies) {
                throw new NotImplementedException("Cloning dependencies are not implemented");
            }
        }

        /// <summary>
        /// Subclasses override this to create their own type and then reuse CopyComponentStructure.
        /// </summary>
        public virtual IComponent Clone(IComponent parentClone)
        {
            var clone = new Component();
            CopyComponentStructure(clone, parentClone);

            return clone;
        }

        public IComponent Clone()
        {
            // Produces a root copy whose Parent is null.
            return Clone(null);
        }

        public bool TraceExecutionEnabled {
            get;
            set;
        }

        public ExecutionMode ExecutionMode {
            get;
            set;
        }

        /// <summary>
        /// Holds the uppercase hex SHA-256 (64 characters) last computed by ToXml or UpdateHash; it
        /// is not refreshed automatically when the component changes.
        /// </summary>
        public String Hash
        {
            get;
            set;
        }

        public Exception UnhandledException {
            get;
            set;
        }

        /// <summary>
        /// Adding through these lists skips the renaming and the Parent assignment done by
        /// AddComponent and AddProperty.
        /// </summary>
        public IList<IComponent> Components {
            get { return _components; }
        }

        public IList<ILink> Links {
            get { return _links; }
        }

        public IList<IDependency> Dependencies {
            get { return _dependencies; }
        }

        public IList<IProperty> Properties {
            get { return _properties; }
        }

        public IList<IReference> References {
            get { return _references; }
        }

        public IExceptionHandler ExceptionHandler
        {
            get;
            set;
        }

        public void AddComponent(IComponent component) {

            // The cast means an IComponent that is not a Component raises InvalidCastException.
            AddComponent((Component)component);
        }

        private void AddComponent(Component component) {

            var occupiedNames = new List<string>();
            // The parent's own name counts as taken because GetComponentByName returns the parent
            // first when the names match, which would hide a child of the same name.
            occupiedNames.Add(Name);
            occupiedNames.AddRange(_components.Select(c => c.Name));

            component.Name = MakeNameUnique(component.Name, occupiedNames);
            component.Parent = this;
            _components.Add(component);
        }

        /// <summary>
        /// Appends 1, 2, ... to the original suggestion until the result is not among the occupied
        /// names. For example, "Node" with {"Node", "Node1"} taken tries "Node1" and then returns
        /// "Node2".
        /// </summary>
        private string MakeNameUnique(string suggestion, IEnumerable<string> occupied) {
            var uniqueName = suggestion;
            var ctr = 0;
            while (occupied.Count(p => p == uniqueName) > 0) {
                ctr++;
                uniqueName = suggestion + ctr;
            }

            return uniqueName;
        }

        public IProperty AddProperty(string name, Type dataType)
        {

            return AddProperty(name, dataType, null);

        }

        public IProperty AddProperty(string name, Type dataType, object value)
        {

            // The name is made unique here and again in AddProperty(Property); the second pass
            // keeps it as it is, since it is already unique. New properties are readable and
            // writable.
            var o = new Property()
            {
                Name = MakeNameUnique(name, _properties.Select(p => p.Name)),
                DataType = dataType,
                Value = value,
                CanWrite = true,
                CanRead = true
            };

            return AddProperty(o);

        }

        public IProperty AddProperty(IProperty property) {
            return AddProperty((Property)property);
        }

        private IProperty AddProperty(Property property) {

            property.Name = MakeNameUnique(property.Name, _properties.Select(p => p.Name));
            // Setting Parent lets links and LinksFrom/LinksTo treat this component as the owner.
            property.Parent = this;
            _properties.Add(property);

            return property;
        }

        public void RemoveProperty(IProperty property) {
            _properties.Remove(property);
        }

        public void RemoveComponent(IComponent component)
        {

            // connections to ports of the removed component have to be removed as well!
            foreach (var link in component.LinksFrom().Union(component.LinksTo()).Distinct().ToList())
            {
                RemoveLink(link);
            }

            _components.Remove(component);
        }

        public ILink AddLink(IProperty source, IProperty dest)
        {
            var link = new Link()
            {
                Name = $"{source.Name} -> {dest.Name}",
                Parent = this,
                Source = source,
                Destination = dest
            };

            return AddLink(link);
        }


        public IExportedPropertyLink AddExportedPropertyLink(IProperty source, IProperty dest) {


            var link = new ExportedPropertyLink()
            {
                Name = $"{source.Name} -> {dest.Name}",
                Parent = this,
                Source = source,
                Destination = dest
            };

            return (IExportedPropertyLink)AddLink(link);
        }

        public IReference AddReference(IReference reference)
        {
            _references.Add(reference);
            return reference;
        }

        public void RemoveReference(IReference reference) {
            _references.Remove(reference);

        }

        /// <summary>
        /// Appends without validation; the public Add methods set the name and parent before
        /// calling this.
        /// </summary>
        private ILink AddLink(ILink link) {

            _links.Add(link);
            return link;
        }

        public void RemoveLink(ILink link) {
            if (link is IExportedPropertyLink) {
                if (link.Destination.Parent == this) {

                } else if (link.Source.Parent == this) {

                }
            }

            _links.Remove(link);
        }

        /// <summary>
        /// Joins this component's properties with the links of its parent on the link's Source,
        /// giving the parent's links that leave one of these properties. A component with no parent
        /// yields an empty list. The result is lazy and reflects the lists at enumeration time.
        /// </summary>
        public IEnumerable<ILink> LinksFrom() {

            if (Parent != null) {
                return Properties.Join(Parent.Links, prop => prop, link => link.Source,
                    (prop, link) => link);
            } else {
                return new List<ILink>();
            }
        }

        public IEnumerable<ILink> LinksTo() {

            if (Parent != null) {
                // Same join as LinksFrom, but on the link's Destination.
                return Properties.Join(Parent.Links, prop => prop, link => link.Destination,
                    (prop, link) => link);
            } else {
                return new List<ILink>();
            }
        }

        public IEnumerable<IExportedPropertyLink> GetExportedLinks() {

            return Links.Where(link => link is IExportedPropertyLink).Select(link => (IExportedPropertyLink)link);
        }

        public IEnumerable<IExportedPropertyLink> GetInboundExportedLinks() {

            // Keeps the exported links that start at one of this component's own properties.
            return this.GetExportedLinks().Where(link => link.Source.Parent.Equals(this));
        }

        public IEnumerable<IExportedPropertyLink> GetOutBoundExportedLinks() {

            // Keeps the exported links that end at one of this component's own properties.
            return this.GetExportedLinks().Where(link => link.Destination.Parent.Equals(this));
        }



        public override string ToXml()
        {
            // The inner XML is built once and used for both the hash and the output, so the stored
            // Hash matches what is written.
            var innerXml = CreateInnerXmlString();

            // The hash must be updated before WriteComponentStartNode runs, because that method
            // writes the Hash attribute.
            this.UpdateHash(this.BuildHashString(innerXml));

            StringBuilder builder = new StringBuilder();
            XmlWriter xml = XmlHelper.GetXmlWriter(builder);

            WriteComponentStartNode(xml);

            this.WriteComponentBody(xml, innerXml);

            return builder.ToString();
        }


        /// <summary>
        /// Closes the element opened by the start-node writer and disposes the writer, which
        /// finishes the text in its StringBuilder.
        /// </summary>
        private void WriteComponentBody(XmlWriter xml, String innerXml)
        {
            xml.WriteRaw(innerXml);
            xml.WriteEndElement();

            xml.Flush();
            xml.Dispose();
        }

        /// <summary>
        /// Writes Presentation, Components, Properties, References and Links in that order. Each
        /// child's ToXml recomputes that child's own hash as a side effect.
        /// </summary>
        private String CreateInnerXmlString()
        {

            StringBuilder innerBuilder = new StringBuilder();
            XmlWriter innerXml = XmlHelper.GetXmlWriter(innerBuilder);

            Presentation.ToXml(innerXml);

            innerXml.WriteStartElement("Components");
            foreach (var c in this.Components)
            {
                innerXml.WriteRaw(c.ToXml());
            }
            innerXml.WriteEndElement();

            innerXml.WriteStartElement("Properties");
            foreach (var p in this.Properties)
            {
                innerXml.WriteRaw(p.ToXml());
            }
            innerXml.WriteEndElement();

            innerXml.WriteStartElement("References");
            foreach (var r in this.References)
            {
                innerXml.WriteRaw(r.ToXml());
            }
            innerXml.WriteEndElement();

            innerXml.WriteStartElement("Links");
            foreach (var l in this.Links)
            {
                // A link with a missing endpoint, or an endpoint without a parent, is left out of
                // the XML without an error.
                if(l.Source != null && l.Destination != null && l.Source.Parent != null && l.Destination.Parent != null) innerXml.WriteRaw(l.ToXml());
            }
            innerXml.WriteEndElement();

            innerXml.Flush();
            innerXml.Dispose();

            return innerBuilder.ToString();
        }

        /// <summary>
        /// The hash covers Type, Name, ExecutionMode, TraceExecutionEnabled and the whole inner
        /// XML, which includes the children's Hash attributes, so a change in any descendant
        /// changes this hash.
        /// </summary>
        private String BuildHashString(String innerXml)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriter xml = XmlHelper.GetXmlWriter(builder);

            this.WriteComponentStartNodeExceptHash(xml);

            this.WriteComponentBody(xml, innerXml);

            return builder.ToString();
        }

        /// <summary>
        /// Recomputes Hash without returning any XML.
        /// </summary>
        public void UpdateHash()
        {
            this.UpdateHash(this.BuildHashString(this.CreateInnerXmlString()));
        }

        private void UpdateHash(String str)
        {

            Hash = GetHashString(str);
        }

        private byte[] GetHash(string inputString)
        {
            using (SHA256 sha256 = SHA256.Create())
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, so the 32-byte digest gives 64 characters.
        /// </summary>
        private string GetHashString(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in this.GetHash(str))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }


        /// <summary>
        /// Overrides must open an element, because WriteComponentBody closes one.
        /// </summary>
        virtual protected void WriteComponentStartNode(XmlWriter xml)
        {
            this.WriteComponentStartNodeExceptHash(xml);
            xml.WriteAttributeString("Hash", this.Hash);
        }

        internal void WriteComponentStartNodeExceptHash(XmlWriter xml) {

            xml.WriteStartElement("Component");
            xml.WriteAttributeString("Type", this.GetType().FullName);
            xml.WriteAttributeString("Name", this.Name.ToString());
            // ExecutionMode is written as its integer value, not its name.
            xml.WriteAttributeString("ExecutionMode", ((int)this.ExecutionMode).ToString());
            xml.WriteAttributeString("TraceExecutionEnabled", TraceExecutionEnabled.ToString());

        }

        public IProperty GetPropertyByName(string name) {
            return this.Properties.FirstOrDefault(p => p.Name == name);

        }

        /// <summary>
        /// Checks this component's own name first, then its direct children only; there is no
        /// deeper search. It returns null when nothing matches.
        /// </summary>
        public IComponent GetComponentByName(string name) {

            if (this.Name == name) return this;

            return this.Components.FirstOrDefault(c => c.Name == name);
        }

        public IProperty GetComponentPropertyByName(string parentName, string propertyName)
        {
            // If no component has the given name, the cast of null succeeds and the following call
            // throws NullReferenceException.
            return ((Component)this.GetComponentByName(parentName)).GetPropertyByName(propertyName);
        }
    }
}
