/*
 * Default root serializer. It writes an element through WriteXmlType and lets each inner
 * serializer fill it. It reads by finding the element's type, creating an object when none is
 * passed in, and letting each inner serializer populate it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class RootDataSerializer : IRootDataSerializer
    {
        #region IRootDataSerializer Members

        public void Serialize(XmlWriter writer, object data, string name, Type expectedType, IEnumerable<IDataSerializer> innerSerializers)
        {
            // WriteXmlType reports whether it opened an element; contents are written and the
            // element closed only in that case.
            if (DataSerializer.WriteXmlType(writer, data, name, expectedType))
            {
                foreach (var serializer in innerSerializers)
                {
                    serializer.Serialize(writer, data);
                }
                writer.WriteEndElement();
            }
        }

        public object Deserialize(XPathNavigator reader, object existingObject, string name, Type expectedType, Func<Type, object, IEnumerable<IDataSerializer>> innerSerializers)
        {
            Type dataType = DataSerializer.ExtractXmlType(reader, existingObject, name, expectedType);

            if (existingObject == null)
            {
                if (dataType.IsArray)
                {
                    // Arrays have a fixed length, so items are first gathered in a List<object>
                    // and copied into an array of the element type at the end. For example, three
                    // strings become a new string[3].
                    existingObject = new List<object>();
                }
                else
                {
                    existingObject = Activator.CreateInstance(dataType);
                }
            }
            foreach (var serializer in innerSerializers(dataType, existingObject))
            {
                // Each inner serializer gets its own clone of the cursor, so one moving it does
                // not affect the next.
                serializer.Deserialize(reader.Clone(), existingObject);
            }
            if (dataType.IsArray)
            {
                var listData = existingObject as List<object>;
                var listDataArray = listData.ToArray();
                Array arrayData = Array.CreateInstance(dataType.GetElementType(), listDataArray.Length);
                listDataArray.CopyTo(arrayData, 0);
                return arrayData;
            }
            return existingObject;
        }

        #endregion
    }
}
