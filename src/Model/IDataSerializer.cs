/*
 * Contract for writing an object's data as XML and reading it back from an XPath navigator into an
 * existing object.
 */
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public interface IDataSerializer
    {
        void Serialize(XmlWriter writer, object data);
        void Deserialize(XPathNavigator reader, object data);
    }
}
