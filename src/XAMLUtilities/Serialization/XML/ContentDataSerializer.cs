/*
 * Serializes an object as one child element per property that carries a SerializeAttribute.
 * Properties are filtered by the serialization modes active in DataSerializer.CurrentContext and,
 * when writing, by an optional ShouldSerialize method. Output is ordered by the attribute's Order.
 * Deserialize walks the child elements, matches each by name to a property and passes the
 * property's current value down so nested objects can be updated in place. It then assigns the
 * result back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;

namespace AlviVik.XAMLUtilities
{
    public class ContentDataSerializer : IDataSerializer
    {
        virtual public void Serialize(XmlWriter writer, object data)
        {
            foreach (var pud in GetProperties(data, true))
            {
                SerializeProperty(writer, data, pud.Property);
            }
        }

        /// <summary>
        /// The Where runs before the OrderBy key is read, so properties without a
        /// SerializeAttribute are removed before .Order could dereference a null attribute.
        /// </summary>
        protected IEnumerable<PropertyUpdatePropertyData> GetProperties(object data, bool serializing)
        {
            return PropertyUpdateData.GetTypeData(data.GetType()).AllProperties
                .Where(pud => FilterProperty(data, pud, serializing))
                .OrderBy(pud => pud.SerializeAttribute.Order);
        }

        virtual protected bool FilterProperty(object data, PropertyUpdatePropertyData property, bool serializing)
        {
            if (property.SerializeAttribute == null)
                return false;

            if (!DataSerializer.CurrentContext.IsModeActive(property.SerializeAttribute.Modes))
                return false;

            // The ShouldSerialize check applies only when writing. On reading, any attributed
            // property in an active mode is accepted.
            return !serializing || property.ShouldSerializeMethod == null || property.ShouldSerializeMethod(data);
        }

        public static void SerializeProperty(XmlWriter writer, object data, PropertyInfo property)
        {
            var value = property.GetValue(data, null);
            // The property's declared type is the expected type, so a value of exactly that type
            // is written without xsi:type.
            DataSerializer.SerializeObject(writer, value, property.Name, property.PropertyType);
        }

        virtual public void Deserialize(XPathNavigator reader, object data)
        {
            if (!reader.MoveToFirstChild())
                return;

            var typeData = PropertyUpdateData.GetTypeData(data.GetType());
            do
            {
                var pud = PropertyUpdateData.GetPropertyUpdateData(typeData, reader.Name);
                // Unknown element names, filtered properties and read-only properties are skipped.
                // Inside a do-while, continue jumps to the MoveToNext condition, so the walk still
                // advances.
                if (pud == null || !FilterProperty(data, pud, false) || !pud.Property.CanWrite)
                    continue;

                object existingObject = null;
                // Write-only properties have no value to reuse, so deserialization starts from
                // null for them.
                if (pud.Property.CanRead)
                    existingObject = pud.Property.GetValue(data, null);
                var value = DataSerializer.DeserializeObject(reader, existingObject, reader.Name, pud.Property.PropertyType);
                if (pud.Property.CanWrite)
                    pud.Property.SetValue(data, value, null);
            } while (reader.MoveToNext());
        }
    }
}
