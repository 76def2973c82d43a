/*
 * Writes primitive values as element text and reads them back by converting that text to the
 * element's type. Byte arrays use Base64 and enums are parsed. Everything else tries
 * invariant-culture conversion, then current-culture conversion, then a fallback value. The
 * element wrapper itself comes from the default root serializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class PrimitiveDataSerializer : IRootDataSerializer, IDataSerializer
    {
        public void Serialize(XmlWriter writer, object data)
        {
            string value = null;
            if (data is byte[])
            {
                value = Convert.ToBase64String(data as byte[]);
            }
            else if (data != null)
            {
                value = Convert.ToString(data, CultureInfo.InvariantCulture);
            }
            if (data is bool)
            {
                // Convert.ToString gives "True" for a bool, so this lowers it to "true".
                value = value.ToLowerInvariant();
            }
            writer.WriteValue(value);
        }

        /// <summary>
        /// The root Deserialize below does all the reading, so this inner hook has nothing to do.
        /// </summary>
        public void Deserialize(XPathNavigator reader, object data)
        {
        }

        #region IRootDataSerializer Members

        public void Serialize(XmlWriter writer, object data, string name, Type expectedType, IEnumerable<IDataSerializer> innerSerializers)
        {
            DataSerializer.DefaultRootSerializer.Serialize(writer, data, name, expectedType, innerSerializers);
        }

        public object Deserialize(XPathNavigator reader, object existingObject, string name, Type expectedType, Func<Type, object, IEnumerable<IDataSerializer>> innerSerializers)
        {
            Type dataType = DataSerializer.ExtractXmlType(reader, existingObject, name, expectedType);
            string textValue = reader.Value;
            if (dataType == typeof(byte[]))
            {
                return Convert.FromBase64String(textValue);
            }
            else if (dataType.IsEnum)
            {
                // Enum.Parse takes a name, comma-separated flag names such as "Red, Blue", or a
                // number.
                return Enum.Parse(dataType, textValue);
            }
            try
            {
                return Convert.ChangeType(textValue, dataType, CultureInfo.InvariantCulture);
            }
            catch
            {
                try
                {
                    return Convert.ChangeType(textValue, dataType);
                }
                catch
                {
                    // If both conversions fail, a string becomes null and any other type gets a
                    // new default instance, for example 0 for int.
                    if (dataType == typeof(string))
                        return null;
                    return Activator.CreateInstance(dataType);
                }
            }
        }

        #endregion
    }
}
