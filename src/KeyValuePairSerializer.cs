/*
 * Writes a generic key-value pair as an element with its key and value types as attributes and Key
 * and Value child elements. Reading resolves those types and builds the pair through reflection.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class KeyValuePairSerializer : IRootDataSerializer
    {
        public void Serialize(XmlWriter writer, object data, string name, Type expectedType, IEnumerable<IDataSerializer> innerSerializers)
        {
            // When no name is given, the element is called KeyValuePair.
            writer.WriteStartElement(name ?? "KeyValuePair");
            Type dataType = data.GetType();
            // The key and value types are the first and second generic arguments, so data must be
            // a closed generic pair type.
            Type keyType = dataType.GetGenericArguments()[0];
            Type valueType = dataType.GetGenericArguments()[1];
            writer.WriteStartAttribute("KeyType");
            DataSerializer.WriteTypeAsString(writer, keyType);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ValueType");
            DataSerializer.WriteTypeAsString(writer, valueType);
            writer.WriteEndAttribute();
            ContentDataSerializer.SerializeProperty(writer, data, dataType.GetProperty("Key"));
            ContentDataSerializer.SerializeProperty(writer, data, dataType.GetProperty("Value"));
            writer.WriteEndElement();
        }

#pragma warning disable 1591
        public object Deserialize(XPathNavigator reader, object existingObject, string name, Type expectedType, Func<Type, object, IEnumerable<IDataSerializer>> innerSerializers)
        {
            Type keyType = DataSerializer.ResolveXmlType(reader, reader.GetAttribute("KeyType", string.Empty));
            Type valueType = DataSerializer.ResolveXmlType(reader, reader.GetAttribute("ValueType", string.Empty));
            // The type attributes are read from the pair element before the clone moves to its
            // children, which leaves the caller's navigator where it was.
            reader = reader.Clone();
            reader.MoveToFirstChild();
            object key = DataSerializer.DeserializeObject(reader, null, "Key", keyType);
            reader.MoveToNext();
            object value = DataSerializer.DeserializeObject(reader, null, "Value", valueType);

            // For example, KeyType int and ValueType string build KeyValuePair<int,string> through
            // its two-argument constructor.
            Type pairType = typeof(KeyValuePair<,>).MakeGenericType(keyType, valueType);
            return Activator.CreateInstance(pairType, key, value);
        }
#pragma warning restore 1591
    }
}
