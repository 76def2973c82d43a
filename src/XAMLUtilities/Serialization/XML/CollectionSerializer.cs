/*
 * Writes and reads list content as a sequence of child elements, one per item. Serialize hands
 * each item to DataSerializer.SerializeObject, with the collection's element type as the expected
 * type. Deserialize reconciles an existing IList with the child elements by position: it updates
 * or reuses the item at the same index, appends extra items and removes leftover ones.
 */
using System.Collections;
using System.Xml;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class CollectionSerializer : IDataSerializer
    {
        public void Serialize(XmlWriter writer, object data)
        {
            var dataList = data as IEnumerable;
            var elementType = ListHelpers.GetElementType((IEnumerable)data);
            if (dataList != null)
                foreach (var item in dataList)
                {
                    // A null name lets the item's type choose the element name.
                    DataSerializer.SerializeObject(writer, item, null, elementType);
                }
        }

        public void Deserialize(XPathNavigator reader, object data)
        {
            var dataList = data as IList;
            // An element with no children means an empty collection, so the existing list is
            // cleared.
            if (!reader.MoveToFirstChild())
            {
                dataList.Clear();
                return;
            }

            var elementType = ListHelpers.GetElementType(dataList);
            int index = 0;
            do
            {
                object currentElement = null;
                if (index < dataList.Count)
                    currentElement = dataList[index];

                // The current item is passed in so the nested deserializer can fill it in place.
                object newElement = DataSerializer.DeserializeObject(reader, currentElement, null, elementType);
                if (index >= dataList.Count)
                    dataList.Add(newElement);
                else if (newElement != currentElement)
                    dataList[index] = newElement;
                index++;
            } while (reader.MoveToNext());
            // Removes items beyond those read. For example, a list of 5 against 3 child elements
            // loses indexes 3 and 4.
            while (dataList.Count > index)
                dataList.RemoveAt(index);
        }
    }
}
