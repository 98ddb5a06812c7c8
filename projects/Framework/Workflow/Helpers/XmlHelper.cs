/*
 * Creates XmlWriters that append indented XML to a StringBuilder with no XML declaration. Auto
 * conformance lets a writer emit fragments or single elements, which Component then splices
 * together with WriteRaw.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace ALNEVIO.RSProduction.Framework.Workflow.Helpers {
    public class XmlHelper {

        public static XmlWriter GetXmlWriter(StringBuilder output)
        {

            return XmlWriter.Create(output, new XmlWriterSettings()
            {
                Indent = true,
                ConformanceLevel = ConformanceLevel.Auto,
                NamespaceHandling = NamespaceHandling.OmitDuplicates,
                OmitXmlDeclaration = true,
                NewLineOnAttributes = false,
                CloseOutput = true
            });
        }
    }
}
