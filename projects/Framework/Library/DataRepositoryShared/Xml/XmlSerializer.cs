using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace Library.DataRepositoryShared.Xml
{
    /// <summary>
    /// Writes lists of entities and definitions as XML and reads them back. A list is one root
    /// element whose FormatVersion attribute names the entity format of its children (version 1:
    /// RSEntity elements, any other: compact RSE elements).
    /// </summary>
    public class XmlSerializer
    {
        /// <summary>
        /// The items' XML one after the other, without a root element.
        /// </summary>
        public string ToXml(IEnumerable<IXmlSerializable> items, long version = 1)
        {
            var xml = new StringBuilder();
            foreach (var item in items)
                xml.Append(item.ToXml(version));
            return xml.ToString();
        }

        public string ToXml(string rootElement, IEnumerable<RSEntity> entities, long version = 1)
        {
            return string.Format("<{0} FormatVersion=\"{1}\">{2}</{0}>", rootElement, version, ToXml(entities.Cast<IXmlSerializable>(), version));
        }

        public List<RSEntity> DataFromXml(string xml)
        {
            var root = Load(xml);
            var version = FormatVersion(root);
            return root.Elements(version == 1 ? "RSEntity" : "RSE").Select(x => new RSEntity(x, version)).ToList();
        }

        public List<RSMetaEntity> DefinitionsFromXml(string xml)
        {
            return Load(xml).Elements("RSMetaEntity").Select(x => new RSMetaEntity(x)).ToList();
        }

        static XElement Load(string xml)
        {
            using (var reader = new StringReader(xml))
                return XElement.Load(reader);
        }

        static long FormatVersion(XElement root)
        {
            long version;
            return root.Attribute("FormatVersion") != null && long.TryParse(root.Attribute("FormatVersion").Value, out version) ? version : 1;
        }
    }
}
