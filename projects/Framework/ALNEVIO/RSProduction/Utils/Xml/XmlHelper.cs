using System.Text;
using System.Xml;

namespace ALNEVIO.RSProduction.Utils.Xml
{
    /// <summary>
    /// Writer for the data classes' XML: indented and without a declaration, so fragments can be
    /// spliced together with WriteRaw.
    /// </summary>
    public static class XmlHelper
    {
        public static XmlWriter GetXmlWriter(this StringBuilder output)
        {
            return XmlWriter.Create(output, new XmlWriterSettings()
            {
                Indent = true,
                ConformanceLevel = ConformanceLevel.Auto,
                OmitXmlDeclaration = true,
                CloseOutput = true
            });
        }
    }
}
