/*
 * Holds an entity instance as field values keyed by field-definition Guid, and converts it to and
 * from XML in two layouts picked by a version number: 1 uses long names (RSEntity, FieldData,
 * RSField), any other value uses compact names (RSE, BId, EId, FDS, RSF). Reading runs
 * constructor, then FromXml, which builds each RSField from its element and adds it to FieldData.
 * Writing runs the string ToXml into the XmlWriter overload, which embeds each field's own XML
 * string. RSSlimEntity packs values and Guid lists into attributes of one R element. For
 * DataContract serialization only FieldData, Id, BaseTypeId, EntityTypeId and Disabled are data
 * members, so Source, CreateDate and ChangeID are left out.
 */
using ALNEVIO.RSProduction.Utils.Xml;
using Library.DataRepositoryShared.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

        
namespace DataRepositoryShared.Data
{
    /// <summary>
    /// Change entry
    /// </summary>
    public class ChangeData
    {
        /// <summary>
        /// Change entry id
        /// </summary>
        public Guid Id;

        /// <summary>
        /// Which field data was changed
        /// </summary>
        public Guid FieldID;

        /// <summary>
        /// Which entity was changed
        /// </summary>
        public Guid EntityInstanceID;

        /// <summary>
        /// Which entity type was changed
        /// </summary>
        public Guid EntityTypeID;

        /// <summary>
        /// Who performed the change
        /// </summary>
        public Guid Source;

        /// <summary>
        /// When the change occured 
        /// </summary>
        public DateTime ChangeDate;

        /// <summary>
        /// New value the field of the entity was changed to.
        /// </summary>
        public object NewValue;

        /// <summary>
        /// Change status
        /// </summary>
        public int status;

        /// <summary>
        /// If the change has been saved already
        /// </summary>
        public bool SaveConfirmed = false;
    }

    /// <summary>
    /// Entity instance
    /// </summary>
    [DataContract]
    public class RSEntity : IXmlSerializable   
    {   
        /// <summary>
        /// Field instances
        /// </summary>
        [DataMember]
        public Dictionary<Guid, RSField> FieldData { get; set; } = new Dictionary<Guid, RSField>();       

        /// <summary>
        /// Default constructor
        /// </summary>
        public RSEntity(){}   

        /// <summary>
        /// Create entity instance from xelement
        /// </summary>
        /// <param name="node"></param>
        /// <param name="version"></param>
        internal RSEntity(XElement node, long version = 1L)
        {
            FromXml(node, version);
        }

        /// <summary>
        /// Create entity instance from string
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="version"></param>
        public RSEntity(string xml, long version = 1L)
        {
            // XElement.Load throws XmlException on malformed text, so a bad string fails here
            // before FromXml sets anything.
            using (StringReader stringReader = new StringReader(xml))
                FromXml(XElement.Load(stringReader), version);
        }   
        
        /// <summary>
        /// Parse from xml-node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="version"></param>
        void FromXml(XElement node, long version = 1L)
        {
            // Only a version of exactly 1 selects the long layout; 0, 2 or any other value takes
            // the compact branch, which also accepts the long attribute names as a fallback.
            if(version == 1)
            {
                // Each Guid attribute is optional: a missing one leaves the property at
                // Guid.Empty, while a present but malformed value makes the Guid constructor throw
                // FormatException.
                if (node.Attribute("Id") != null) Id = new Guid(node.Attribute("Id").Value);            
                if (node.Attribute("BaseTypeId") != null) BaseTypeId = new Guid(node.Attribute("BaseTypeId").Value);            
                if (node.Attribute("EntityTypeId") != null) EntityTypeId = new Guid(node.Attribute("EntityTypeId").Value);        
                if (node.Attribute("Source") != null) Source = new Guid(node.Attribute("Source").Value);

                if (node.Attribute("CreateDate") != null)
                {
                    DateTime dt;
                    // TryParse reads with the current culture, as CreateDate.ToString() in ToXml
                    // writes with it, so text written and read under one culture parses back,
                    // without fractions of a second; unparsable text becomes the load time, and a
                    // missing attribute leaves DateTime.MinValue.
                    if(DateTime.TryParse(node.Attribute("CreateDate").Value, out dt))
                    {
                        CreateDate = dt;
                    }
                    else
                    {
                        CreateDate = DateTime.Now;
                    }
                }

                // The long layout needs a FieldData child: if absent, Element returns null and
                // this loop throws NullReferenceException. Descendants collects RSField elements
                // at any depth below it.
                foreach (var field in node.Element("FieldData").Descendants("RSField").ToList())
                {
                    RSField f = new RSField(field);
                    // Two fields with the same FieldDefinitionId make Dictionary.Add throw
                    // ArgumentException, leaving the entity partly filled.
                    FieldData.Add(f.FieldDefinitionId, f);
                }
            }
            else
            {
                if (node.Attribute("Id") != null) 
                    Id = new Guid(node.Attribute("Id").Value);

                // The short name written by the compact ToXml is checked first; the long name is
                // read only when the short one is absent.
                if (node.Attribute("BId") != null) 
                    BaseTypeId = new Guid(node.Attribute("BId").Value);
                else if (node.Attribute("BaseTypeId") != null) 
                    BaseTypeId = new Guid(node.Attribute("BaseTypeId").Value);

                if (node.Attribute("EId") != null) 
                    EntityTypeId = new Guid(node.Attribute("EId").Value);  
                else if (node.Attribute("EntityTypeId") != null) 
                    EntityTypeId = new Guid(node.Attribute("EntityTypeId").Value);

                // Source and CreateDate are read only under their long names; the compact ToXml
                // writes neither.
                if (node.Attribute("Source") != null) 
                    Source = new Guid(node.Attribute("Source").Value);
                
                if (node.Attribute("CreateDate") != null)
                {
                    DateTime dt;
                    if(DateTime.TryParse(node.Attribute("CreateDate").Value, out dt))
                    {
                        CreateDate = dt;
                    }
                    else
                    {
                        CreateDate = DateTime.Now;
                    }
                }

                // If neither FDS nor FieldData exists, FieldData stays empty and no error is
                // raised.
                var fieldData  = node.Element("FDS") ?? node.Element("FieldData");

                if(fieldData != null)
                {
                    // Only elements named RSF are collected, each parsed with the same version so
                    // field and entity layouts match.
                    foreach (var field in fieldData.Descendants("RSF").ToList())
                    {
                        RSField f = new RSField(field, version);
                        FieldData.Add(f.FieldDefinitionId, f);
                    }
                }
            }

            
        }

        /// <summary>
        /// Entity instance Guid
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }   
        
        /// <summary>
        /// Entity type instanceof Guid
        /// </summary>
        [DataMember]
        public Guid BaseTypeId { get; set; }

        /// <summary>
        /// Entity type Id
        /// </summary>
        [DataMember]
        public Guid EntityTypeId { get; set; }   

        /// <summary>
        /// Source ID
        /// </summary>
        public Guid Source { get; set; }

        /// <summary>
        /// Entity instance create date
        /// </summary>
        public DateTime CreateDate { get; set; }       
        
        /// <summary>
        /// Entity change id if an entity has pending ChangeActions
        /// </summary>
        public Guid ChangeID { get; set; }

            
        /// <summary>
        /// Get field data control 
        /// </summary>
        /// <param name="id">Field id</param>
        /// <returns></returns>
        public RSField GetField(string id)
        {
            // The id is parsed before the Disabled check, so a malformed id throws FormatException
            // even on a disabled entity.
            Guid _id = new Guid(id);
            // A disabled entity answers every lookup with a new empty RSField that is not added to
            // FieldData; otherwise the indexer throws KeyNotFoundException for an id with no
            // entry.
            if (Disabled)
                return new RSField();
            else
                return FieldData[_id];
        }
        
        /// <summary>
        /// To Xml
        /// </summary>
        /// <param name="xml"></param>
        internal void ToXml(XmlWriter xml, long version = 1L)
        {
            // Version 1 writes RSEntity with long attribute names plus Source and CreateDate; any
            // other version writes RSE with only Id, BId and EId, the names FromXml looks for
            // first.
            if(version == 1)
            {
                xml.WriteStartElement("RSEntity");

                if (Id != null) 
                    xml.WriteAttributeString("Id", Id.ToString());

                if (BaseTypeId != null) 
                    xml.WriteAttributeString("BaseTypeId", BaseTypeId.ToString());

                if (EntityTypeId != null) 
                    xml.WriteAttributeString("EntityTypeId", EntityTypeId.ToString());

                if (Source != null) 
                    xml.WriteAttributeString("Source", Source.ToString());

                if (CreateDate != null) 
                    xml.WriteAttributeString("CreateDate", CreateDate.ToString());

                xml.WriteStartElement("FieldData");

                foreach (RSField field in FieldData.Values)
                {
                    // WriteRaw copies the field's string into the output without escaping or
                    // checking it, so each RSField.ToXml result must itself be well-formed for the
                    // entity to load again.
                    xml.WriteRaw(field.ToXml(version));
                }   
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
            else
            {
                xml.WriteStartElement("RSE"); 

                if (Id != null) 
                    xml.WriteAttributeString("Id", Id.ToString());

                if (BaseTypeId != null) 
                    xml.WriteAttributeString("BId", BaseTypeId.ToString());
                
                if (EntityTypeId != null) 
                    xml.WriteAttributeString("EId", EntityTypeId.ToString());
                xml.WriteStartElement("FDS");

                foreach (RSField field in FieldData.Values)
                {
                    xml.WriteRaw(field.ToXml(version));
                }   
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// To Xml-string
        /// </summary>
        /// <returns></returns>
        public string ToXml(long version = 1L)
        {
            var xml = new StringBuilder();
            // The writer is disposed before the builder is read, which flushes its buffered output
            // into the builder.
            using (XmlWriter xmlWriter = xml.GetXmlWriter())
                ToXml(xmlWriter, version);
            return xml.ToString();
        }

        /// <summary>
        /// Disabled
        /// </summary>
        [DataMember]
        public bool Disabled { get; set; } = false;
    }

    /// <summary>
    /// Slim Entity instance
    /// </summary>    
    public class RSSlimEntity : IXmlSerializable
    { 
    
        public Guid Id { get; set; }
        public Guid EntityTypeId { get; set; }
        /// <summary>
        /// A value containing '¤' would come back split into extra entries; a null array makes
        /// string.Join throw in ToXml.
        /// </summary>
        public string[] Values { get; set; }//Note: separeted with '¤'
        /// <summary>
        /// For example [[a, b], [], [c]] is written as "a!b§§c", and FromXml splits that back into
        /// three arrays, the middle one empty.
        /// </summary>
        public Guid[][] ReferenceValues { get; set; }//Note: separeted by '§' then by '!'
        /// <summary>
        /// Writes one R element: i and e for the Guids, v for the packed values and r for the
        /// packed references, with v and r written unconditionally.
        /// </summary>
        internal void ToXml(XmlWriter xml, long version = 1L)
        {
            xml.WriteStartElement("R");
            if (Id != null) xml.WriteAttributeString("i", Id.ToString());
            if (EntityTypeId != null) xml.WriteAttributeString("e", EntityTypeId.ToString());
            xml.WriteAttributeString("v", string.Join("¤", Values));
            string r = "";
            // The separator goes before every array but the first, so n arrays yield n-1 '§'
            // characters.
            for (int i = 0; i < ReferenceValues.Length; i++)
            {
                if (i != 0)
                    r += "§";
                // Each Guid is written with ToString(), the hyphenated form that new Guid(string)
                // reads back.
                r += string.Join("!", ReferenceValues[i]);
            }
            xml.WriteAttributeString("r", r);
            xml.WriteEndElement();
        }
        /// <summary>
        /// Leaves Values and ReferenceValues null; both must be set before ToXml is called.
        /// </summary>
        public RSSlimEntity()
        {
        }

        public RSSlimEntity(string xml)
        {
            using (StringReader stringReader = new StringReader(xml))
                FromXml(XElement.Load(stringReader));
        }

        /// <summary>
        /// Missing attributes leave Id and EntityTypeId at Guid.Empty and the arrays null.
        /// </summary>
        void FromXml(XElement node)
        {
            if (node.Attribute("i") != null) 
                Id = new Guid(node.Attribute("i").Value);

            if (node.Attribute("e") != null) 
                EntityTypeId = new Guid(node.Attribute("e").Value);

            if (node.Attribute("v") != null) 
                Values = node.Attribute("v").Value.ToString().Split('¤');

            if (node.Attribute("r") != null)
                ReferenceValues = node.Attribute("r").Value.ToString().Split('§').Select(x=>{
                    // An empty segment, as between two adjacent '§', becomes an empty Guid array
                    // instead of passing "" to new Guid, which would throw FormatException.
                    if(x.Split('!').Length == 0 || x.Split('!')[0] == "")
                        return new Guid[]{};
                    else
                        return x.Split('!').Select(y=>{return new Guid(y);}).ToArray();
                }).ToArray();

            return;
        }

        public string ToXml(long version = 1L)
        {
            StringBuilder xml = new StringBuilder();
            // Disposing the writer before reading the builder flushes the R element into it.
            using (XmlWriter xmlWriter = xml.GetXmlWriter())
            {
                ToXml(xmlWriter);
            }
            return xml.ToString();
        }
    }
}
