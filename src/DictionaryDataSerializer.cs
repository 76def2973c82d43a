/*
 * Writes a dictionary's entries as alternating Key and Value elements and reads them back into the
 * given dictionary. When the object implements the generic dictionary interface, its key and value
 * types are passed on as expected types.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class DictionaryDataSerializer : IDataSerializer
    {
        public void Serialize(XmlWriter writer, object data)
        {
            var dictionaryData = data as IDictionary;
            // Looking up the open generic's full name finds the closed IDictionary<K,V>; for a
            // non-generic dictionary the result is null and both types stay null.
            var dictionaryType = data.GetType().GetInterface(typeof(IDictionary<,>).FullName);

            Type dictionaryKeyType = null;
            Type dictionaryValueType = null;
            if (dictionaryType != null)
            {
                dictionaryKeyType = dictionaryType.GetGenericArguments()[0];
                dictionaryValueType = dictionaryType.GetGenericArguments()[1];
            }

            // Pairs are written as siblings with no wrapper element, so reading depends on their
            // order.
            foreach (DictionaryEntry entry in dictionaryData)
            {
                DataSerializer.SerializeObject(writer, entry.Key, "Key", dictionaryKeyType);
                DataSerializer.SerializeObject(writer, entry.Value, "Value", dictionaryValueType);
            }
        }

        public void Deserialize(XPathNavigator reader, object data)
        {
            var dictionaryData = data as IDictionary;
            var dictionaryType = data.GetType().GetInterface(typeof(IDictionary<,>).FullName);

            Type dictionaryKeyType = null;
            Type dictionaryValueType = null;
            if (dictionaryType != null)
            {
                dictionaryKeyType = dictionaryType.GetGenericArguments()[0];
                dictionaryValueType = dictionaryType.GetGenericArguments()[1];
            }

            if (!reader.MoveToFirstChild())
                return;

            do
            {
                // Cloning keeps the child read from moving this cursor; a key that reads as null
                // ends the whole read.
                object key = DataSerializer.DeserializeObject(reader.Clone(), null, "Key", dictionaryKeyType);
                if (key == null)
                    return;
                // Steps from the Key element to its paired Value sibling; the loop's MoveToNext
                // then moves on to the next Key.
                reader.MoveToNext();
                object value = DataSerializer.DeserializeObject(reader.Clone(), null, "Value", dictionaryValueType);
                try
                {
                    // A failing Add, such as one with a duplicate key, is swallowed, so the first
                    // entry for a key is kept.
                    dictionaryData.Add(key, value);
                }
                catch { }
            } while (reader.MoveToNext());
        }
    }
}
