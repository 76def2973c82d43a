using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public partial class ContentElementSerializer<TElementType> where TElementType : FrameworkContentElement
    {
        // The properties written for the element: each of its local values that has a text attribute handler,
        // as (handler, property) so that the value is read from the element, then the serializer's extra (handler, value) pairs.
        // A list, since it is enumerated more than once.
        private IEnumerable<KeyValuePair<ITextAttributeHandler, Object>> GetSerializableProperties(TElementType obj, TextSerializerContext context)
        {
            var properties = new List<KeyValuePair<ITextAttributeHandler, Object>>();

            foreach (LocalValueEntry entry in GetLocalValues(obj))
            {
                // Local values with no text attribute handler are left out of the output.
                ITextAttributeHandler handler = TextAttributeMapping.GetTextAttributeHandler(entry.Property);

                if (handler != null)
                    properties.Add(new KeyValuePair<ITextAttributeHandler, Object>(handler, entry.Property));
            }

            // Extra pairs with a null handler are dropped. For example, the table's font size pair
            // has a handler only if FontSizeProperty is mapped.
            properties.AddRange(GetExtraProperties(context).Where(pair => pair.Key != null));

            return properties;
        }
    }
}
