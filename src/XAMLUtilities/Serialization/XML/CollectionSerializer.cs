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
                    DataSerializer.SerializeObject(writer, item, null, elementType);
                }
        }

        public void Deserialize(XPathNavigator reader, object data)
        {
            if (!reader.MoveToFirstChild())
                return;

            var dataList = data as IList;
            var elementType = ListHelpers.GetElementType(dataList);
            var enumerator = dataList.GetEnumerator();
            do
            {
                object currentElement = null;
                if (enumerator != null && enumerator.MoveNext())
                    currentElement = enumerator.Current;
                else
                    enumerator = null;

                object newElement = DataSerializer.DeserializeObject(reader, currentElement, null, elementType);
                if (currentElement == null)
                {
                    dataList.Add(newElement);
                    enumerator = null;
                }
            } while (reader.MoveToNext());
        }
    }
}
