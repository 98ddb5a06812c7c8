/*
 * Holds one field's value with its definition Guid and source, and converts it to and from XML in
 * two layouts. Version 1 uses long attribute names and carries Source; any other version uses the
 * short names Id, ir and v and drops Source. A reference value is kept as a List<Guid> and written
 * as a comma-separated attribute next to a flag attribute. Every other value is stored as a string
 * by the DataValue setter. Reading and writing must use the same version number, because FromXml
 * chooses the layout from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ALNEVIO.RSProduction.Utils.Xml;
using Library.DataRepositoryShared.Xml;
using Newtonsoft.Json;
using System.Xml;
using System.Xml.Linq;

namespace DataRepositoryShared.Data {
    /// <summary>
    /// The known types let the DataContract serializer handle the object-typed DataValue, although
    /// the setter turns everything except string and List&lt;Guid&gt; into strings.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<Guid>))]
    [KnownType(typeof(string))]
    [KnownType(typeof(Guid))]
    [KnownType(typeof(long))]
    [KnownType(typeof(double))]
    [KnownType(typeof(bool))]
    [KnownType(typeof(DateTime))]
    public class RSField {

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public Guid FieldDefinitionId { get; set; }

        /// <summary>
        /// Serialized by DataContract but skipped by Newtonsoft JSON; the XML carries it only in
        /// version 1.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public Guid Source { get; set; }

        /// <summary>
        /// Overwritten, OverwrittenValue, CanBeExcluded and IsReference are not DataMembers, and
        /// neither XML layout sets them, so serialization drops them.
        /// </summary>
        public bool Overwritten { get; set; }

        public object OverwrittenValue { get; set; }

        private object _dataValue;

        [DataMember]
        public object DataValue
        {
            get
            {
                return _dataValue;
            }
            // Only string and List<Guid> are kept as given, the list by reference; any other value
            // becomes its ToString, so 42L is stored as "42" and its type is lost.
            set {
                if (value != null) {
                    if (value is System.String || value is List<Guid>) {
                        _dataValue = value;
                    } else {
                        //We default to storing as string
                        _dataValue = value.ToString();
                    }
                } else {
                    _dataValue = null;
                }
            }
        }


        public bool CanBeExcluded { get; set; }

        public bool IsReference { get; set; }

        public RSField() {

        }

        internal RSField(XElement node, long version = 1) {
            FromXml(node, version);
        }

        /// <summary>
        /// The XML text is parsed first, so malformed text throws from XElement.Load before any
        /// property is set.
        /// </summary>
        public RSField(string xml, long version = 1) {
            var node = XElement.Load(new System.IO.StringReader(xml));
            FromXml(node, version);
        }

        /// <summary>
        /// A missing attribute leaves its property at the default, such as Guid.Empty. Only the
        /// presence of the reference flag attribute matters, not its value.
        /// </summary>
        private void FromXml(XElement node, long version = 1) {
            if (version == 1) {
                if (node.Attribute("FieldDefinitionId") != null) {
                    FieldDefinitionId = new Guid(node.Attribute("FieldDefinitionId").Value);
                }

                if (node.Attribute("Source") != null) {
                    Source = new Guid(node.Attribute("Source").Value);
                }

                if (node.Attribute("IsReference") != null) {
                    if (node.Attribute("DataValue") != null) {
                        string dataValue = node.Attribute("DataValue").Value;
                        if (string.IsNullOrEmpty(dataValue)) {
                            DataValue = new List<Guid>();
                        } else {
                            // "a,b" made of two Guid strings gives a two-item list; any piece that
                            // is not a Guid makes the Guid constructor throw.
                            DataValue = dataValue.Split(",".ToCharArray()).Select(x => new Guid(x)).ToList();
                        }
                    }
                } else if (node.Attribute("DataValue") != null) {
                    DataValue = node.Attribute("DataValue").Value;
                }
            } else {
                // Id wins over FieldDefinitionId when both are present; Source is never read in
                // this layout.
                if (node.Attribute("Id") != null) {
                    FieldDefinitionId = new Guid(node.Attribute("Id").Value);
                } else if (node.Attribute("FieldDefinitionId") != null) {
                    FieldDefinitionId = new Guid(node.Attribute("FieldDefinitionId").Value);
                }



                if (node.Attribute("ir") != null) {
                    if (node.Attribute("v") != null) {
                        string dataValue = node.Attribute("v").Value;
                        if (string.IsNullOrEmpty(dataValue)) {
                            DataValue = new List<Guid>();
                        } else {
                            DataValue = dataValue.Split(",".ToCharArray()).Select(x => new Guid(x)).ToList();
                        }
                    }
                } else if (node.Attribute("v") != null) {
                    DataValue = node.Attribute("v").Value;
                }
            }
        }

        public string ToXml(long version = 1) {
            StringBuilder builder = new StringBuilder();
            // Disposing the writer flushes it into the builder, so the builder is read only after
            // the using block.
            using (XmlWriter xml = XmlHelper.GetXmlWriter(builder)) {
                ToXml(xml, version);
            }
            return builder.ToString();
        }

        private void ToXml(XmlWriter xml, long version = 1) {
            if (version == 1) {
                xml.WriteStartElement("RSField");
                xml.WriteAttributeString("FieldDefinitionId", FieldDefinitionId.ToString());
                xml.WriteAttributeString("Source", Source.ToString());

                if (DataValue != null) {
                    // Because of the exact-type test, only List<Guid> itself is written as a
                    // reference. An empty list gives an empty value, which FromXml reads back as
                    // an empty list.
                    if (DataValue.GetType() == typeof(List<>).MakeGenericType(typeof(Guid))) {
                        List<Guid> list = (List<Guid>)DataValue;

                        string commaSeperatedString = String.Join(",", list.Select(x => x.ToString()));

                        xml.WriteAttributeString("IsReference", true.ToString());
                        xml.WriteAttributeString("DataValue", commaSeperatedString);

                    } else {
                        xml.WriteAttributeString("DataValue", DataValue.ToString());

                    }
                }

                xml.WriteEndElement();
            } else {
                // In the short layout Id replaces FieldDefinitionId and Source is not written, so
                // Source reads back as Guid.Empty.
                xml.WriteStartElement("RSF");
                xml.WriteAttributeString("Id", FieldDefinitionId.ToString());
                if (DataValue != null) {
                    if (DataValue.GetType() == typeof(List<>).MakeGenericType(typeof(Guid))) {
                        List<Guid> list = (List<Guid>)DataValue;

                        string commaSeperatedString = String.Join(",", list.Select(x => x.ToString()));

                        xml.WriteAttributeString("ir", true.ToString());
                        xml.WriteAttributeString("v", commaSeperatedString);

                    } else {
                        xml.WriteAttributeString("v", DataValue.ToString());

                    }
                }
                xml.WriteEndElement();

            }
        }

        

    }
}
