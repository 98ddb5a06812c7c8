/*
 * Lets a type render itself as an XML string in a numbered format.
 */
namespace Library.DataRepositoryShared.Xml {
    public interface IXmlSerializable {
        string ToXml(long version = 1);
    }
}
