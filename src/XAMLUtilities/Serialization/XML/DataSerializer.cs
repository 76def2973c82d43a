/*
 * Entry point for XML serialization. For a type it chooses one root serializer and a chain of
 * additional serializers: sources the object or its type supplies come first, then one built-in
 * default. A static stack holds session contexts: each session pushes its context, runs the work
 * and pops and disposes the context even on failure. Nested calls reach the active context through
 * CurrentContext. On writing, types are named with xsi:type; on reading, those names are resolved
 * through a registry built from ModelRoots.GetAllKnownTypes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public static class DataSerializer
    {
        /// <summary>
        /// These default serializers are single static instances shared by every call.
        /// </summary>
        private static IRootDataSerializer defaultRootSerializer = new RootDataSerializer();
        public static IRootDataSerializer DefaultRootSerializer { get { return defaultRootSerializer; } }

        private static IDataSerializer defaultSerializer = new ContentDataSerializer();
        public static IDataSerializer DefaultSerializer { get { return defaultSerializer; } }

        private static IDataSerializer defaultCollectionSerializer = new CollectionSerializer();
        public static IDataSerializer DefaultCollectionSerializer { get { return defaultCollectionSerializer; } }

        private static IDataSerializer defaultDictionarySerializer = new DictionaryDataSerializer();
        public static IDataSerializer DefaultDictionarySerializer { get { return defaultDictionarySerializer; } }

        private static PrimitiveDataSerializer defaultPrimitiveSerializer = new PrimitiveDataSerializer();
        public static PrimitiveDataSerializer DefaultPrimitiveSerializer { get { return defaultPrimitiveSerializer; } }

        public static XPathNavigator OpenForDeserialization(this IXPathNavigable navigable)
        {
            if (navigable == null)
                return null;
            return OpenForDeserialization(navigable.CreateNavigator());
        }

        public static XPathNavigator OpenForDeserialization(this XPathNavigator navigator)
        {
            if (navigator == null)
                return null;

            // When given the document root, moves to the top element so deserializers start on
            // real content. Any other node is returned as is.
            if (navigator.NodeType == XPathNodeType.Root)
            {
                navigator.MoveToFirstChild();
            }
            return navigator;
        }

        /// <summary>
        /// Shared across all callers rather than per thread. Peek throws InvalidOperationException
        /// when no session is active.
        /// </summary>
        private static Stack<DataSerializerContext> contexts = new Stack<DataSerializerContext>();
        public static DataSerializerContext CurrentContext { get { return contexts.Peek(); } }

        public static void ExecuteSerializationSession(ModelRoot owner, ListLoader listLoader, string streamName, bool useOfficial, SerializationMode mode, Action action)
        {
            var context = new DataSerializerContext(owner, listLoader, streamName, useOfficial, mode);
            ExecuteSerializationSession(context, action);
        }

        /// <summary>
        /// The pop in finally restores the outer context after a nested session, even if the action
        /// throws, and disposes the context that just ended.
        /// </summary>
        public static void ExecuteSerializationSession(this DataSerializerContext context, Action action)
        {
            contexts.Push(context);
            try
            {
                action();
            }
            finally
            {
                contexts.Pop().Dispose();
            }
        }

        public static void Serialize(this ModelRoot owner, ListLoader listLoader, string streamName, bool useOfficial, object data, string name, Type expectedType)
        {
            // A session started this way always runs in HandleHeader mode.
            ExecuteSerializationSession(owner, listLoader, streamName, useOfficial, SerializationMode.HandleHeader, () => SerializeObject(data, name, expectedType));
        }

        public static void Serialize(this DataSerializerContext context, object data, string name, Type expectedType)
        {
            context.ExecuteSerializationSession(() => SerializeObject(data, name, expectedType));
        }

        private static void SerializeObject(object data, string name, Type expectedType)
        {
            // Opens the context's write stream, using text output when UseText is set. The using
            // block disposes the writer once the object is written.
            using (var writer = StreamSource.OpenWriteXml(CurrentContext.OpenWrite(null), CurrentContext.UseText))
            {
                SerializeObject(writer, data, name, expectedType);
            }
        }

        public static object Deserialize(this ModelRoot owner, ListLoader listLoader, string streamName, bool useOfficial, SerializationMode mode, object existingObject, string name, Type expectedType)
        {
            object result = null;
            // The lambda stores the outcome in result, because the session runs an Action that
            // cannot return a value.
            ExecuteSerializationSession(owner, listLoader, streamName, useOfficial, mode, () =>
                {
                    var data = CurrentContext.OpenReadXml(null);
                    result = DeserializeObject(data.OpenForDeserialization(), existingObject, name, expectedType);
                });
            return result;
        }

        public static void SerializeObject(XmlWriter writer, object data, string name, Type expectedType)
        {
            // The runtime type of the data chooses the serializers. expectedType is passed through
            // unchanged so the root serializer can tell whether an xsi:type is needed.
            var type = expectedType;
            if (data != null)
                type = data.GetType();

            var serializer = GetRootSerializer(type, data, true);
            serializer.Serialize(writer, data, name, expectedType, GetAdditionalSerializers(type, data));
        }

        public static object DeserializeObject(XPathNavigator reader, object existingObject, string name, Type expectedType)
        {
            // The existing object's type takes priority, then the type named in the XML, then
            // expectedType.
            expectedType = ExtractXmlType(reader, existingObject, name, expectedType) ?? expectedType;

            if (existingObject != null)
                expectedType = existingObject.GetType();

            var serializer = GetRootSerializer(expectedType, existingObject, true);
            return serializer.Deserialize(reader, existingObject, name, expectedType, GetAdditionalSerializers);
        }

        /// <summary>
        /// Maps a type to its XML name. For example, string becomes "string", any KeyValuePair
        /// becomes "KeyValuePair" and any IEnumerable, dictionaries included, becomes "Array".
        /// string must be tested first because it is itself IEnumerable.
        /// </summary>
        public static XmlQualifiedName GetTypeName(Type type, ref string elementName)
        {
            string name;
            if (type == typeof(string))
                name = "string";
            else if (type.Name == "KeyValuePair`2")
                name = "KeyValuePair";
            else if (typeof(IEnumerable).IsAssignableFrom(type))
                name = "Array";
            else
            {
                // For a generic non-enumerable type such as Foo<T>, the type name stays "Foo`1",
                // but a missing element name defaults to "Foo", the text before the backtick.
                if (type.IsGenericType)
                    elementName = elementName ?? type.Name.Substring(0, type.Name.IndexOf('`'));
                name = type.Name;
            }
            return new XmlQualifiedName(name);
        }

        public static void WriteTypeAsString(XmlWriter writer, Type type)
        {
            string name = null;
            // The element name this produces is discarded; only the type name is written.
            var typeName = GetTypeName(type, ref name);
            writer.WriteQualifiedName(typeName.Name, typeName.Namespace);
        }

        /// <summary>
        /// Gets the root serializer.
        /// </summary>
        /// <remarks>
        /// This should be the first serializer to call into the XmlSerializer. Once the serializer is activated the code
        /// is able to execute any of the Additional serializers.
        /// </remarks>
        /// <param name="dataType">The data type to use when looking up the serializer. This is the type of the object that will be serialize or deserialized.</param>
        /// <param name="data">The data instance that we want to get a serializer for.</param>
        /// <param name="useCustom">if set to <c>true</c> [use custom] data serializer sources.</param>
        /// <returns></returns>
        public static IRootDataSerializer GetRootSerializer(Type dataType, object data, bool useCustom)
        {
            // Resolution order: the data itself, if it is a serializer source; then the type's
            // DataSerializerSources in order, taking the first non-null result; then the
            // primitive, KeyValuePair or default root serializer.
            if (useCustom)
            {
                var source = data as IDataSerializerSource;
                if (source != null)
                    return source.GetRootSerializer(dataType, data);

                var typeData = PropertyUpdateData.GetTypeData(dataType ?? data.GetType());

                foreach (var serializerSource in typeData.DataSerializerSources)
                {
                    var newResult = serializerSource.GetRootSerializer(dataType, data);

                    if (newResult != null)
                        return newResult;
                }
            }

            if (IsPrimitive(dataType))
                return DefaultPrimitiveSerializer;
            if (dataType.Name == "KeyValuePair`2")
                return new KeyValuePairSerializer();
            return DefaultRootSerializer;

        }

        private static bool IsPrimitive(Type dataType)
        {
            // Besides CLR primitives, this covers string, enums and byte[]. Types such as decimal
            // and DateTime do not pass and fall through to other serializers.
            return dataType.IsPrimitive || dataType == typeof(string) || dataType.IsEnum || dataType == typeof(byte[]);
        }

        public static IEnumerable<IDataSerializer> GetAdditionalSerializers(Type dataType, object data)
        {
            return GetAdditionalSerializers(dataType, data, true);
        }

        /// <summary>
        /// Lazy iterator. Custom serializers come first, in source order. A source with
        /// SkipDefaultSerializers ends the sequence after its own serializers, cutting off later
        /// sources and the default.
        /// </summary>
        public static IEnumerable<IDataSerializer> GetAdditionalSerializers(Type dataType, object data, bool useCustom)
        {
            if (data != null || dataType != null)
            {
                if (useCustom)
                {
                    // Custom sources are looked up on the runtime type when data exists. The
                    // default below is still chosen from dataType.
                    var typeData = PropertyUpdateData.GetTypeData(data != null ? data.GetType() : dataType);

                    foreach (var serializerSource in typeData.DataSerializerSources)
                    {
                        foreach (var serializer in serializerSource.GetSerializers(dataType, data))
                        {
                            yield return serializer;
                        }

                        if (serializerSource.SkipDefaultSerializers)
                            yield break;
                    }
                }

                if (IsPrimitive(dataType))
                    yield return DefaultPrimitiveSerializer;
                else if (typeof(IDictionary).IsAssignableFrom(dataType))
                    yield return DefaultDictionarySerializer;
                else if (typeof(IEnumerable).IsAssignableFrom(dataType))
                    yield return DefaultCollectionSerializer;
                else
                    yield return DefaultSerializer;
            }
        }

        /// <summary>
        /// Returns false and writes nothing for null data. Otherwise it opens an element that the
        /// caller must close, named after name or the type's XML name. xsi:type is written only
        /// when the runtime type differs from expectedType. For example, a List&lt;int&gt; expected
        /// as IList&lt;int&gt; gives an "Array" element with xsi:type "Array".
        /// </summary>
        public static bool WriteXmlType(XmlWriter writer, object data, string name, Type expectedType)
        {
            if (data == null)
                return false;
            Type type = null;
            if (data != null)
                type = data.GetType();

            var typeName = GetTypeName(type, ref name);

            writer.WriteStartElement(name ?? typeName.Name);
            if (expectedType != type)
            {
                writer.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
                WriteTypeAsString(writer, type);
                writer.WriteEndAttribute();
            }
            if (writer.LookupPrefix("http://www.w3.org/2001/XMLSchema-instance") == null)
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            return true;
        }

        /// <summary>
        /// Picks the type to deserialize. An existing object's type wins. Otherwise it uses the
        /// xsi:type attribute, or, when the element name differs from the expected name, the
        /// element name read as a type name. A resolved type is kept only if it is assignable to
        /// expectedType; otherwise expectedType is returned.
        /// </summary>
        public static Type ExtractXmlType(XPathNavigator reader, object existingObject, string name, Type expectedType)
        {
            if (existingObject != null)
                return existingObject.GetType();

            Type type = null;
            var prefixedType = reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
            if (!string.IsNullOrEmpty(prefixedType))
                type = ResolveXmlType(reader, prefixedType);
            else if (reader.Name != name)
                type = ResolveXmlType(reader, reader.Name) ?? expectedType;

            if (type != null)
            {
                if (expectedType != null)
                {
                    if (expectedType.IsAssignableFrom(type))
                        return type;
                    return expectedType;
                }
                else
                    return type;
            }

            return expectedType;
        }

        /// <summary>
        /// Keyed by simple type name, so a later known type with the same Name replaces an earlier
        /// one. The fixed entries use Add, which throws if a known type is already named "Array",
        /// "string", "Int32" or "KeyValuePair". That exception would surface when the type is first
        /// initialized.
        /// </summary>
        private static Dictionary<string, Type> registeredTypes = LoadRegisteredTypes();
        private static Dictionary<string, Type> LoadRegisteredTypes()
        {
            Dictionary<string, Type> returnResult = new Dictionary<string, Type>();

            foreach (var type in ModelRoots.GetAllKnownTypes().Distinct())
            {
                returnResult[type.Name] = type;
            }

            returnResult.Add("Array", typeof(List<object>));
            returnResult.Add("string", typeof(string));
            returnResult.Add("Int32", typeof(int));
            // Maps to the open generic definition, so the concrete argument types are not known
            // from the name alone.
            returnResult.Add("KeyValuePair", typeof(KeyValuePair<,>));
            return returnResult;
        }

        public static Type ResolveXmlType(XPathNavigator reader, string xsiType)
        {
            // Only the part after the last colon is looked up, so "xsi:Foo" and "Foo" both resolve
            // to the type registered as "Foo". An unknown name gives null.
            var parts = xsiType.Split(':');
            var lookup = parts[parts.Length - 1];
            Type type;
            registeredTypes.TryGetValue(lookup, out type);
            return type;
        }
    }
}
