/*
 * Loader that reads a list from the document named after the list, fetched through the root
 * loader's chain, or that returns an enum's values directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace AlviVik.XAMLUtilities
{
    public class SimpleListLoader : ListLoader
    {
        protected internal override TElementType[] DeserializeList<TElementType>(string name)
        {
            //If it's an enumeration, return the values
            if (typeof(TElementType).IsEnum)
            {
                // Enum values are returned only for official data; for custom data an enum list is
                // null.
                if (DataSerializer.CurrentContext.UseOfficial)
                {
                    return (TElementType[])Enum.GetValues(typeof(TElementType));
                }
            }
            else
            {
                try
                {
                    // Loading through the root loader lets any loader in the configured chain
                    // change the document before it is read.
                    var docnav = RootListLoader.LoadDocument(name);
                    if (docnav != null)
                    {
                        var retval = DataSerializer.DeserializeObject(docnav.OpenForDeserialization(), null, null, null);
                        // Items that are not of the element type are dropped, and the root loader
                        // may post-process the array.
                        return RootListLoader.PostProcessList<TElementType>(((IEnumerable)retval).OfType<TElementType>().ToArray());
                    }
                }
                catch (Exception)
                {
                    // Any failure while loading or reading gives null, just like a missing
                    // document.
                    return null;
                }
            }
            return null;
        }

        protected internal override XPathNavigator LoadDocument(string name)
        {
            return StreamSource.OpenReadXml(name, DataSerializer.CurrentContext.UseOfficial, DataSerializer.CurrentContext.UseText);
        }
    }
}
