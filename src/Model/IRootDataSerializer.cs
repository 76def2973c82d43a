/*
 * Top-level XML serializer that writes an object under a name and expected type with the given
 * inner serializers. It reads an object back, possibly into an existing one, and gets inner
 * serializers for each type and instance through a callback shaped like
 * IDataSerializerSource.GetSerializers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public interface IRootDataSerializer
    {
        void Serialize(XmlWriter writer, object data, string name, Type expectedType, IEnumerable<IDataSerializer> innerSerializers);
        object Deserialize(XPathNavigator reader, object existingObject, string name, Type expectedType, Func<Type, object, IEnumerable<IDataSerializer>> innerSerializers);
    }
}
