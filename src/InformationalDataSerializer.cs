/*
 * Base for serializers that write extra information about an object only when the Export flag is
 * set, and read nothing back. Subclasses supply the writing for their data type.
 */
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public abstract class InformationalDataSerializer<TDataType> : IDataSerializer where TDataType : class
    {
        public void Serialize(XmlWriter writer, object data)
        {
            if (DataSerializer.CurrentContext.IsModeActive(SerializationMode.Export))
                WriteInformation(writer, data as TDataType);
        }

        protected abstract void WriteInformation(XmlWriter writer, TDataType data);

        public void Deserialize(XPathNavigator reader, object data)
        {
        }
    }
}
